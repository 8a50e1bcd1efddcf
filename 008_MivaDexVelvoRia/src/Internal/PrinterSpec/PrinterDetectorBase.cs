/*
 * Base for the per-transport printer detectors, holding the port and the results that subclasses
 * fill in. Callers use EnsureDetectedAsync, which checks that the port is open and then passes the
 * port and the timeout value to the subclass's DetectModelAsync. Until a subclass sets them,
 * ModelDetectionInformation holds an Unknown model with both flags false, and Emulation is
 * Unknown.
 */
namespace MivaDex.VelvoRia.Internal.PrinterSpec
{
    using System.Threading.Tasks;
    using MivaDex.VelvoRia.Internal.Extensions;
    using MivaDex.VelvoRia.Internal.Log;
    using MivaDex.VelvoRia.Internal.NoEncryption;
    using MivaDex.VelvoRia.Internal.RawPort;

    internal abstract class PrinterDetectorBase : PrinterSpecification
    {
        /// <summary>プリンターとの通信を行う</summary>
        private readonly RawPort2 port;

        /// <summary>RawPortを取得する</summary>
        public RawPort2 Port { get => this.port; }

        /// <summary>機種を判別したときに機種名などの情報を格納する</summary>
        public ModelDetectionInformation ModelDetectionInformation { get; protected set; } = new ModelDetectionInformation(StarPrinterModel.Unknown, false, false);

        /// <summary>エミュレーションを保持する</summary>
        private StarPrinterEmulation emulation = StarPrinterEmulation.Unknown;

        /// <summary>エミュレーションを取得する</summary>
        public StarPrinterEmulation Emulation
        {
            get => emulation;
            protected set { this.emulation = value; }
        }

        /// <summary>引数にRawPortを取るコンストラクタ</summary>
        public PrinterDetectorBase(RawPort2 a)
        {
            this.port = a;
        }

        /// <summary>非同期的にモデル情報を取得するメソッドです。</summary>
        public async Task EnsureDetectedAsync(int a)
        {
            // The port must be opened before detection; a closed port is logged and raised as an
            // unknown-state error rather than attempted.
            if (!this.port.IsOpen)
            {
                var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterDetectorBase), 30));
                LogHelper.Create(typeof(PrinterDetectorBase), 31).Log(() => LogHelper.Error(exception));
                throw exception;
            }

            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // synchronization context.
            await DetectModelAsync(this.port, a).ConfigureAwait(false);
        }

        /// <summary>
        /// Implementations report results by setting ModelDetectionInformation and Emulation
        /// through their protected setters.
        /// </summary>
        protected abstract Task DetectModelAsync(RawPort2 a, int b);
    }
}
