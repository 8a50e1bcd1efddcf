/*
 * PacketKind values count up from Idle at 0. PortRecord is a mutable value type, so its copies
 * share only the Payload array reference.
 */
using System;

internal enum PacketKind
{
	Idle,
	Opening,
	Reading,
	Writing,
	Closing,
	Faulted
}

internal struct PortRecord
{
	public int Width;

	public PacketKind Kind;

	public int Rows;

	public int Columns;

	public int Offset;

	public int Length;

	public int Flags;

	public int Count;

	public byte[] Payload;

	public int Checksum;
}
