using System;
using System.IO;
using ffmodule;

// Plays the media file given on the command line in the player's window.
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: Play.exe FILE");
            return 2;
        }
        using (Player player = new Player())
        using (Stream stream = File.OpenRead(args[0]))
        {
            player.Log = Console.Error;
            player.Play(stream, Path.GetFileName(args[0]));
        }
        return 0;
    }
}
