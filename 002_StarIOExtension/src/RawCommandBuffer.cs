using System.Collections.Generic;

internal class RawCommandBuffer : IFlushable
{
	private List<byte> commandData;

	public RawCommandBuffer()
	{
		commandData = new List<byte>();
	}

	public byte[] Data
	{
		get
		{
			// Returns a copy, so later appends do not change arrays already handed out.
			return commandData.ToArray();
		}
	}

	public void AppendByte(byte b)
	{
		commandData.Add(b);
	}

	public void AppendBytes(byte[] b)
	{
		commandData.AddRange(b);
	}

	/// <summary>
	/// Nothing is written anywhere from here: the pending bytes are dropped, so the buffer starts
	/// empty again.
	/// </summary>
	public void Flush()
	{
		commandData.Clear();
	}

	public void AppendHeaderCommand()
	{
		// Fixed four-byte header written before the command data; callers append it first.
		this.AppendBytes(new byte[]{ControlBytes.Esc, ControlBytes.Gs, 0x42, 0x33});
	}
}
