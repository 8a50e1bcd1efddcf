/*
 * Declares a builder for display command bytes and exposes two arrays, Commands and
 * PassThroughCommands. Its options use the Display enums in this namespace, and System.Drawing
 * supplies the Bitmap type.
 */
using System.Drawing;

namespace MivaDex.StarIOExtension
{
    public interface IDisplayCommandBuilder
    {
        byte[] Commands { get; }
        byte[] PassThroughCommands { get; }

        void Append(byte data);
        void Append(byte[] data);
        void AppendBackSpace();
        void AppendHorizontalTab();
        void AppendLineFeed();
        void AppendCarriageReturn();
        void AppendBitmap(Bitmap bitmap, bool diffusion);
        void AppendInternational(DisplayInternationalType internationalType);
        void AppendCodePage(DisplayCodePageType codePageType);
        void AppendDeleteToEndOfLine();
        void AppendClearScreen();
        void AppendHomePosition();
        void AppendTurnOn(bool turnOn);
        void AppendSpecifiedPosition(int x, int y);
        void AppendCursorMode(DisplayCursorMode cursorMode);
        void AppendContrastMode(DisplayContrastMode contrasrMode);
        /// <summary>
        /// This method and AppendUserDefinedDbcsCharacter take the same index, code and font bytes;
        /// only their names differ.
        /// </summary>
        void AppendUserDefinedCharacter(int index, int code, byte[] font);
        void AppendUserDefinedDbcsCharacter(int index, int code, byte[] font);
    }
}
