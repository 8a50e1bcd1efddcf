/*
 * Defines the shared open, read, write and close flow for raw ports, leaving the transport work to
 * a subclass through abstract hooks. Each public entry point first checks IsOpen, logs and throws
 * when the state is wrong, and only then calls a hook. OpenAsync runs PrepareOpen and then
 * OpenTransportAsync, and OpenTimedAsync adds ConfirmOpenAsync under one shared time budget.
 * ReadExactAsync and ReadAllAsync are built on ReadAsync and loop over short reads. Each error
 * path puts its exception in a small nested scope object whose GetLogMessage is handed to
 * LogHelper before that same exception is thrown.
 */
using MivaDex.VelvoRia.Internal.Log;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Internal.RawPort
{
    /// <summary>
    /// 生ポートの基底クラス
    /// </summary>
    internal abstract class RawPortBase : RawPort2
    {
        /// <summary>
        /// ポート識別子
        /// </summary>
        private readonly string identifier;

        /// <summary>
        /// ポート情報に応じた文字列
        /// </summary>
        private readonly string displayName;

        /// <summary>
        /// 排他制御用のミューテックス（プロセス間の排他制御）
        /// </summary>
        protected const string StarIoPortMutexPrefix = "Global\\MivaDex.StarIOPort.dll.";

        /// <summary>
        /// 排他制御用のミューテックス（プロセス間の排他制御）
        /// </summary>
        protected const string IoPortConnectionMutexPrefix = "Global\\MivaDex.IOPortConnection.dll.";

        /// <summary>
        /// 排他制御用のミューテックス
        /// </summary>
        protected Mutex mutex;

        /// <summary>
        /// ポートに接続されているかどうか
        /// </summary>
        public abstract bool IsOpen { get; }

        /// <summary>
        /// Used with PortNames by SharesIdentifierWith: ports whose interface types differ never
        /// count as sharing an identifier.
        /// </summary>
        public abstract InterfaceType Interface { get; }

        /// <summary>
        /// The names SharesIdentifierWith compares; one port may expose several, and a single
        /// common name is enough for a match.
        /// </summary>
        public abstract IEnumerable<string> PortNames { get; }

        /// <summary>
        /// ポートを公開する前に行う処理
        /// </summary>
        protected abstract void PrepareOpen();

        /// <summary>
        /// Called by OpenAsync after PrepareOpen. When reached through OpenTimedAsync, the timeout
        /// it gets is already reduced by the time spent before the call.
        /// </summary>
        protected abstract Task OpenTransportAsync(int timeout);

        /// <summary>
        /// Only OpenTimedAsync calls this, after the transport has opened, passing whatever is left
        /// of the same time budget.
        /// </summary>
        protected abstract Task ConfirmOpenAsync(int timeout);

        /// <summary>
        /// ポートを解放する前に行う処理
        /// </summary>
        protected abstract void CloseTransport();

        /// <summary>
        /// Backs ReadAsync(count). ReadExactAsync treats a result shorter than count as partial and
        /// asks again for the rest. ReadAllAsync stops only when this returns an empty array.
        /// </summary>
        protected abstract Task<byte[]> ReadBytes(int count);

        protected abstract Task<byte[]> ReadBytes(int count, int timeout);

        /// <summary>
        /// Backs ReadResponseAsync; how a frame is delimited is decided entirely by the subclass.
        /// </summary>
        protected abstract Task<byte[]> ReadFrameAsync(int timeout);

        /// <summary>
        /// Reached only through WriteAsync, after its open check and a PrepareOpen call.
        /// </summary>
        protected abstract Task WriteBytes(IEnumerable<byte> data, int timeout);

        public string Identifier
        {
            get
            {
                return identifier;
            }
        }

        /// <summary>
        /// ポート情報に応じた文字列
        /// </summary>
        public virtual string DisplayName
        {
            get
            {
                return displayName;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="identifier">
        /// ポート識別子
        /// </param>
        public RawPortBase(string identifier)
        {
            // DisplayName starts out equal to the identifier; a subclass can override the virtual
            // property to show something else.
            this.identifier = identifier;
            this.displayName = identifier;
        }

        /// <summary>
        /// The finalizer releases the cross-process mutex if one was set. This class never assigns
        /// mutex, so it stays null unless a subclass sets it, hence the null-conditional call.
        /// </summary>
        ~RawPortBase()
        {
            mutex?.Close();
            mutex = null;
        }

        /// <summary>
        /// ポートを公開する非同期処理
        /// </summary>
        /// <param name="timeout">タイムアウト</param>
        /// <returns></returns>
        public async Task OpenAsync(int timeout)
        {
            // A second open is rejected before PrepareOpen runs, so the transport is not touched.
            if (IsOpen)
            {
                var scope = new AlreadyOpenedErrorScope
                {
                    Error = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.AlreadyOpened)),
                };
                // GetLogMessage is passed as a method group, not as a string. The exception that
                // is then thrown is the same object the scope formats for the log.
                LogHelper.Create(typeof(RawPortBase), 70).Log(scope.GetLogMessage);
                throw scope.Error;
            }

            // Prepares state before the transport opens. WriteAsync and ReadExactAsync also call
            // this on a port that is already open.
            PrepareOpen();

            await OpenTransportAsync(timeout).ConfigureAwait(false);
        }

        /// <summary>
        /// ポートを公開し、接続を確認する非同期処理
        /// </summary>
        /// <param name="timeout">タイムアウト</param>
        /// <returns></returns>
        public async Task OpenTimedAsync(int timeout)
        {
            // The stopwatch starts before the open check, so OpenAsync and ConfirmOpenAsync
            // together share the single timeout the caller gave.
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // This repeats the check in OpenAsync but logs through its own scope type.
            if (IsOpen)
            {
                var scope = new AlreadyOpenedTimedScope
                {
                    Error = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.AlreadyOpened)),
                };
                LogHelper.Create(typeof(RawPortBase), 87).Log(scope.GetLogMessage);
                throw scope.Error;
            }

            // Each step gets the time that is left. With timeout 3000 and 5 ms spent, OpenAsync
            // gets 2995; if opening then takes 1200 ms, ConfirmOpenAsync gets about 1795. The
            // remainder is not clamped, so it can reach zero or go negative.
            await OpenAsync(timeout - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);

            await ConfirmOpenAsync(timeout - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
        }

        /// <summary>
        /// ポートを解放する
        /// </summary>
        public void Close2()
        {
            // Closing a port that is not open silently does nothing, unlike the read and write
            // calls, which throw.
            if (!IsOpen)
            {
                return;
            }

            CloseTransport();
        }

        public Task<byte[]> ReadAsync(int count)
        {
            // This method is not async, so the not-open exception is thrown at call time rather
            // than stored in a returned task.
            if (!IsOpen)
            {
                var scope = new NotOpenedReadScope
                {
                    Error = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened)),
                };
                LogHelper.Create(typeof(RawPortBase), 111).Log(scope.GetLogMessage);
                throw scope.Error;
            }
            return ReadBytes(count);
        }

        /// <summary>
        /// The same guard as ReadAsync(count), forwarding to the overload of ReadBytes that takes a
        /// timeout.
        /// </summary>
        public Task<byte[]> ReadAsync(int count, int timeout)
        {
            if (!IsOpen)
            {
                var scope = new NotOpenedReadRangeScope
                {
                    Error = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened)),
                };
                LogHelper.Create(typeof(RawPortBase), 123).Log(scope.GetLogMessage);
                throw scope.Error;
            }
            return ReadBytes(count, timeout);
        }

        public Task<byte[]> ReadResponseAsync(int timeout)
        {
            // Like the other non-async readers, the not-open error here is thrown directly from
            // the call.
            if (!IsOpen)
            {
                var scope = new NotOpenedResponseScope
                {
                    Error = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened)),
                };
                LogHelper.Create(typeof(RawPortBase), 135).Log(scope.GetLogMessage);
                throw scope.Error;
            }
            return ReadFrameAsync(timeout);
        }

        /// <summary>
        /// 指定バイト数を受信するまで受信を繰り返す
        /// </summary>
        /// <param name="count">受信バイト数</param>
        /// <param name="timeout">受信待ち時間</param>
        /// <returns></returns>
        public async Task<byte[]> ReadExactAsync(int count, int timeout)
        {
            if (!IsOpen)
            {
                var scope = new NotOpenedExactScope
                {
                    Error = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened)),
                };
                LogHelper.Create(typeof(RawPortBase), 147).Log(scope.GetLogMessage);
                throw scope.Error;
            }
            PrepareOpen();

            // Collects bytes across partial reads until count bytes have arrived.
            var list = new List<byte>();

            var stopwatch = new Stopwatch();
            stopwatch.Start();

            while (true)
            {
                // Only the missing bytes are requested: with count 10 and 4 bytes already
                // received, the next read asks for 6.
                int num = count - list.Count;
                byte[] data = await ReadAsync(num).ConfigureAwait(false);
                list.AddRange(data);

                // This is checked before the timeout, so data that completes the count is returned
                // even when time has run out. A count of 0 or less returns after a single read
                // request.
                if (count <= list.Count)
                {
                    break;
                }

                // The timeout is only checked between reads, so the call can run past it by up to
                // one read plus the 10 ms delay.
                if (timeout < stopwatch.ElapsedMilliseconds)
                {
                    var scope = new ReadTimeoutScope
                    {
                        Error = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.RequestTimedOut)),
                    };
                    LogHelper.Create(typeof(RawPortBase), 173).Log(scope.GetLogMessage);
                    throw scope.Error;
                }

                // Sleepを入れて、次の受信が成功しやすくしている
                await Task.Delay(10).ConfigureAwait(false);
            }

            return list.ToArray();
        }

        /// <summary>
        /// 受信済みのデータをすべて読み捨てる。
        /// </summary>
        /// <returns></returns>
        public async Task ReadAllAsync()
        {
            if (!IsOpen)
            {
                var scope = new NotOpenedReadAllScope
                {
                    Error = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened)),
                };
                LogHelper.Create(typeof(RawPortBase), 188).Log(scope.GetLogMessage);
                throw scope.Error;
            }
            // Discards 1024-byte chunks until a read returns an empty array. Each read goes
            // through ReadAsync, so the open check runs again on every pass.
            for (var rb = await ReadAsync(1024).ConfigureAwait(false); rb.Any(); rb = await ReadAsync(1024).ConfigureAwait(false)) ;
        }

        public async Task WriteAsync(IEnumerable<byte> data, int timeout)
        {
            if (!IsOpen)
            {
                var scope = new NotOpenedWriteScope
                {
                    Error = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened)),
                };
                LogHelper.Create(typeof(RawPortBase), 208).Log(scope.GetLogMessage);
                throw scope.Error;
            }
            PrepareOpen();

            await WriteBytes(data, timeout).ConfigureAwait(false);
        }

        /// <summary>
        /// Two ports share an identifier when their interface types match and at least one port
        /// name is in both lists. Intersect compares the names with default string equality, which
        /// is ordinal and case-sensitive.
        /// </summary>
        public bool SharesIdentifierWith(RawPort2 other)
        {
            if (Interface != other.Interface)
            {
                return false;
            }

            return PortNames.Intersect(other.PortNames).Any();
        }

        /// <summary>
        /// Holds the exception for one log call. This class and the eight below are identical apart
        /// from their names, and each is used at exactly one throw site.
        /// </summary>
        internal class AlreadyOpenedErrorScope
        {
            public VelvoRiaException Error;

            /// <summary>
            /// Formats Error through LogHelper.Error for the log call in OpenAsync.
            /// </summary>
            internal string GetLogMessage()
            {
                return LogHelper.Error(Error);
            }
        }

        internal class AlreadyOpenedTimedScope
        {
            public VelvoRiaException Error;

            internal string GetLogMessage()
            {
                return LogHelper.Error(Error);
            }
        }

        internal class NotOpenedReadScope
        {
            public VelvoRiaException Error;

            internal string GetLogMessage()
            {
                return LogHelper.Error(Error);
            }
        }

        internal class NotOpenedReadRangeScope
        {
            public VelvoRiaException Error;

            internal string GetLogMessage()
            {
                return LogHelper.Error(Error);
            }
        }

        internal class NotOpenedResponseScope
        {
            public VelvoRiaException Error;

            internal string GetLogMessage()
            {
                return LogHelper.Error(Error);
            }
        }

        internal class NotOpenedExactScope
        {
            public VelvoRiaException Error;

            internal string GetLogMessage()
            {
                return LogHelper.Error(Error);
            }
        }

        /// <summary>
        /// The only scope built with a VelvoRiaCommunicationException rather than an
        /// invalid-operation error; ReadExactAsync raises it when its time runs out.
        /// </summary>
        internal class ReadTimeoutScope
        {
            public VelvoRiaException Error;

            internal string GetLogMessage()
            {
                return LogHelper.Error(Error);
            }
        }

        internal class NotOpenedReadAllScope
        {
            public VelvoRiaException Error;

            internal string GetLogMessage()
            {
                return LogHelper.Error(Error);
            }
        }

        internal class NotOpenedWriteScope
        {
            public VelvoRiaException Error;

            internal string GetLogMessage()
            {
                return LogHelper.Error(Error);
            }
        }
    }
}
