/*
 * Declares an internal contract with one parameterless Flush method.
 */
using MivaDex.StarIOExtension;

internal interface IFlushable
{
	void Flush();
}
