/*
 * Abstract base for parsers that detect the printer model: subclasses supply the request bytes and
 * Parse, and store what they find through the protected setters. Both getters throw
 * VelvoRiaUnknownException while their value is still null, so callers may read them only after a
 * subclass's Parse has set them.
 */
using System.Collections.Generic;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.NoEncryption;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    internal abstract class ModelDetectionParser : ParserBase
    {
        private ModelDetectionInformation _Information;
        private string modelName;

        /// <summary>
        /// Subclasses decide the request and the reply format; the base class only guards the
        /// results.
        /// </summary>
        public abstract IReadOnlyList<byte> CommandBytes { get; }
        public abstract ParseResult2 Parse(IEnumerable<byte> data, int length);

        public ModelDetectionInformation Information
        {
            get
            {
                if (this._Information == null)
                {
                    VelvoRiaUnknownException ex = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(ModelDetectionParser), 19));
                    LogHelper.Create(typeof(ModelDetectionParser), 20).Log(() => LogHelper.Error(ex));
                    throw ex;
                }
                return this._Information;
            }
            protected set
            {
                this._Information = value;
            }
        }

        public string ModelName
        {
            get
            {
                if (this.modelName == null)
                {
                    VelvoRiaUnknownException ex = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(ModelDetectionParser), 39));
                    LogHelper.Create(typeof(ModelDetectionParser), 40).Log(() => LogHelper.Error(ex));
                    throw ex;
                }
                return this.modelName;
            }
            protected set
            {
                this.modelName = value;
            }
        }
    }
}
