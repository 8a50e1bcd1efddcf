/*
 * Turns three raw integers describing a failure into a typed VelvoRiaException, logs it and throws
 * it. Throw first checks the message and code integers against their enums, falling back to the
 * unknown members. It then picks the exception subclass from exceptionType, takes its text from
 * GetMessage and stores the code through ErrorCode, which writes HResult. The method never returns
 * normally.
 */
using System.Runtime.CompilerServices;
using MivaDex.VelvoRia.Internal.Log;

namespace MivaDex.VelvoRia
{
    internal class ErrorThrower
    {
        /// <summary>
        /// Every path ends in the throw at the bottom. The sender is used only to create the log
        /// entry.
        /// </summary>
        internal static void Throw
        (
            object sender,
            int exceptionType,
            int errorCode,
            int errorMessage
        )
        {
            // Enum.IsDefined keeps an integer with no matching member from becoming an enum value;
            // such a value maps to UnknownError and so to the message "Unknown error.".
            var velvoRiaErrorMessage = System.Enum.IsDefined(typeof(VelvoRiaErrorMessage), errorMessage) ?
                (VelvoRiaErrorMessage)System.Enum.ToObject(typeof(VelvoRiaErrorMessage), errorMessage) :
                VelvoRiaErrorMessage.UnknownError;
            // The checked code overwrites the Unknown HResult that the base constructor sets,
            // because the ErrorCode setter writes HResult.
            var velvoRiaErrorCode = System.Enum.IsDefined(typeof(VelvoRiaErrorCode), errorCode) ?
                (VelvoRiaErrorCode)System.Enum.ToObject(typeof(VelvoRiaErrorCode), errorCode) :
                VelvoRiaErrorCode.Unknown;

            VelvoRiaException error;

            // Only 0 to 9, 11 and 12 have cases. Any other type value, such as 10 or a negative
            // number, reaches the default and produces an unknown exception.
            switch (exceptionType)
            {
                case 0: // UnknownException
                    error = new VelvoRiaUnknownException(velvoRiaErrorMessage.GetMessage());
                    error.ErrorCode = (int)velvoRiaErrorCode;
                    break;
                case 1: // ArgumentException
                    error = new VelvoRiaArgumentException(velvoRiaErrorMessage.GetMessage());
                    error.ErrorCode = (int)velvoRiaErrorCode;
                    break;
                case 2: // BadResponseException
                    error = new VelvoRiaBadResponseException(velvoRiaErrorMessage.GetMessage());
                    error.ErrorCode = (int)velvoRiaErrorCode;
                    break;
                case 3: // CommunicationException
                    error = new VelvoRiaCommunicationException(velvoRiaErrorMessage.GetMessage());
                    error.ErrorCode = (int)velvoRiaErrorCode;
                    break;
                case 4: // IllegalDeviceStateException
                    error = new VelvoRiaIllegalDeviceStateException(velvoRiaErrorMessage.GetMessage());
                    error.ErrorCode = (int)velvoRiaErrorCode;
                    break;
                case 5: // InUseException
                    error = new VelvoRiaInUseException(velvoRiaErrorMessage.GetMessage());
                    error.ErrorCode = (int)velvoRiaErrorCode;
                    break;
                case 6: // InvalidOperationException
                    error = new VelvoRiaInvalidOperationException(velvoRiaErrorMessage.GetMessage());
                    error.ErrorCode = (int)velvoRiaErrorCode;
                    break;
                case 7: // NotFoundException
                    error = new VelvoRiaNotFoundException(velvoRiaErrorMessage.GetMessage());
                    error.ErrorCode = (int)velvoRiaErrorCode;
                    break;
                case 8: // UnprintableException
                    error = new VelvoRiaUnprintableException(velvoRiaErrorMessage.GetMessage());
                    error.ErrorCode = (int)velvoRiaErrorCode;
                    break;
                case 9: // UnsupportedModelException
                    error = new VelvoRiaUnsupportedModelException(velvoRiaErrorMessage.GetMessage());
                    error.ErrorCode = (int)velvoRiaErrorCode;
                    break;
                case 11: // AuthenticationException
                    error = new VelvoRiaAuthenticationException(velvoRiaErrorMessage.GetMessage());
                    error.ErrorCode = (int)velvoRiaErrorCode;
                    break;
                case 12: // ServerCommunicationException
                    error = new VelvoRiaServerCommunicationException(velvoRiaErrorMessage.GetMessage());
                    error.ErrorCode = (int)velvoRiaErrorCode;
                    break;
                // The fallback builds the same exception type as case 0, so an unmapped exception
                // type still carries the checked message and code.
                default:
                    error = new VelvoRiaUnknownException(velvoRiaErrorMessage.GetMessage());
                    error.ErrorCode = (int)velvoRiaErrorCode;
                    break;
            }
            
            // Logging happens before the throw, so the error is recorded whatever the caller later
            // does with the exception.
            LogHelper.Create(sender, 66).Log(() => LogHelper.Error(error));
            throw error;
        }
    }
}
