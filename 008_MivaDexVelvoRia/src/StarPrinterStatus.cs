/*
 * Snapshot of printer state: an error flag plus flags for the cover, the drawer signal, and paper
 * empty or near-empty. The setters and constructor are internal, so only the library creates and
 * fills instances. A detail object holds further fields. Detail exposes it through an interface,
 * and Reserved exposes it as a name-to-value map.
 */
using System.Collections.Generic;
using System.Reflection;
using MivaDex.VelvoRia.Internal.NoEncryption;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia
{
    public class StarPrinterStatus
    {
        /// <summary>
        /// Starts as true, so a status that was never filled in reports an error rather than a
        /// healthy printer.
        /// </summary>
        private bool _hasError = true;

        public bool HasError
        {
            get => _hasError;
            internal set => _hasError = value;
        }

        private bool _coverOpen;

        public bool CoverOpen
        {
            get => _coverOpen;
            internal set => _coverOpen = value;
        }

        private bool _drawerOpenCloseSignal;

        public bool DrawerOpenCloseSignal
        {
            get => _drawerOpenCloseSignal;
            internal set => _drawerOpenCloseSignal = value;
        }

        private bool _paperEmpty;

        public bool PaperEmpty
        {
            get => _paperEmpty;
            internal set => _paperEmpty = value;
        }

        private bool _paperNearEmpty;

        public bool PaperNearEmpty
        {
            get => _paperNearEmpty;
            internal set => _paperNearEmpty = value;
        }

        public IReadOnlyDictionary<string, object> Reserved
        {
            // Builds a new dictionary on every access by reading each public property of the
            // detail object's runtime type. For example, a detail type with two properties yields
            // two entries keyed by the property names.
            get
            {
                var t = DetailInternal.GetType();
                var r = new Dictionary<string, object>();

                foreach (var p in t.GetProperties())
                {
                    r[p.Name] = p.GetValue(DetailInternal);
                }

                return r;
            }
        }
        
        /// <summary>
        /// Returns the same object as DetailInternal, typed as its public interface.
        /// </summary>
        public IStarPrinterStatusDetail Detail
        {
            get { return DetailInternal; }
        }
        
        internal StarPrinterStatusDetailInternal DetailInternal { get; set; } =
            new StarPrinterStatusDetailInternal();

        internal StarPrinterStatus()
        {
        }

        public override string ToString()
        {
            return ObjectFormatter.ObjectToString(this);
        }
    }
}
