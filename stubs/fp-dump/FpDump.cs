// Stand-in for tools/fp-dump.exe, which dumps a model file's collision shapes to a .txt beside it. Decoding
// model files is not rebuilt: the .txt dump is the input. This stand-in leaves the files as it finds them
// and exits 0.
using System;

static class FpDump
{
	static int Main(string[] args)
	{
		Console.WriteLine("fp-dump stand-in: " + string.Join(" ", args));
		return 0;
	}
}
