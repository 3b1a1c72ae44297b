// Stand-in for the table extractor (extractor.exe), which turns a .fpt table into tmp/infos.txt, tmp/table.txt
// and tmp/table.grab/, and with -select writes the chosen path to tmp/selected.txt. Decoding .fpt files is not
// rebuilt: the table's dump in tmp/ is the input. This stand-in leaves tmp/ as it finds it and exits 0.
using System;

static class Extractor
{
	static int Main(string[] args)
	{
		Console.WriteLine("extractor stand-in: " + string.Join(" ", args));
		return 0;
	}
}
