using System;
using System.Diagnostics;
using System.IO;

// The test media, made once with the ffmpeg command: six seconds of test picture with a key frame
// at 0 and 4 s, two sound streams, a text subtitle from 0.2 s to 2.5 s and two chapters split at
// 1.5 s. SDL runs with its offscreen video driver and writes the sound to a file.
internal static class Media
{
    internal static readonly string Folder = Path.Combine(Path.GetTempPath(), "ffmodule-tests-" + Process.GetCurrentProcess().Id);

    internal static readonly string SoundFile = Path.Combine(Folder, "sound.raw");

    internal static readonly string File = Make();

    private static string Make()
    {
        Directory.CreateDirectory(Folder);
        Environment.SetEnvironmentVariable("SDL_VIDEODRIVER", "offscreen");
        Environment.SetEnvironmentVariable("SDL_AUDIODRIVER", "disk");
        Environment.SetEnvironmentVariable("SDL_DISKAUDIOFILE", SoundFile);
        System.IO.File.WriteAllText(Path.Combine(Folder, "s.srt"), "1\n00:00:00,200 --> 00:00:02,500\nHello {\\i1}subtitle{\\i0}\n\n");
        System.IO.File.WriteAllText(Path.Combine(Folder, "c.txt"), ";FFMETADATA1\n[CHAPTER]\nTIMEBASE=1/1000\nSTART=0\nEND=1500\n[CHAPTER]\nTIMEBASE=1/1000\nSTART=1500\nEND=6000\n");
        return Make("test.mkv", "-f lavfi -i testsrc=size=320x240:rate=25:duration=6 -f lavfi -i sine=frequency=440:duration=6 -f lavfi -i sine=frequency=880:duration=6 -i s.srt -i c.txt -map 0 -map 1 -map 2 -map 3 -map_chapters 4 -c:v mpeg4 -g 100 -c:a aac -c:s srt");
    }

    // Makes a media file in the folder with the ffmpeg command's input and output options.
    internal static string Make(string name, string options)
    {
        string media = Path.Combine(Folder, name);
        ProcessStartInfo start = new ProcessStartInfo("ffmpeg", "-v error -y " + options + " " + name)
        {
            WorkingDirectory = Folder,
            UseShellExecute = false
        };
        using (Process ffmpeg = Process.Start(start))
        {
            ffmpeg.WaitForExit();
        }
        return media;
    }
}
