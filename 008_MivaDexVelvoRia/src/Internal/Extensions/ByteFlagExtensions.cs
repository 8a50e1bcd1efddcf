/*
 * Bit-mask helpers on a status byte that cast enum values to byte as masks; HasFlag is true only
 * when every bit of the mask is set.
 */
namespace MivaDex.VelvoRia.Internal.Extensions
{
	using Util;

	internal static class ByteFlagExtensions
	{
		public static bool HasFlag(this byte target, ResponseConstants flag) => (target & (byte)flag) == (byte)flag;

		public static byte SetFlag(this byte target, ResponseConstants flag) => (byte)(target | (byte)flag);

		public static byte SetFlag(this byte target, BitPositions flag) => (byte)(target | (byte)flag);
	}
}
