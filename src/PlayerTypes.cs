// The player's native objects. Each is made with @new and freed with delete; the sizes are the
// ones that the Delete* helpers hand back to the allocator.
using System.Runtime.InteropServices;

internal unsafe struct _FFplayer
{
    // What the event loop hands to a handler; its first field is the player's address.
    internal struct _FFplayerFuncs
    {
        internal long player;
    }

    internal _FFplayerFuncs funcs;
    internal cy log;
    internal std.cb keys;
    internal _Stream* input;
    internal AVFormatContext* format;
    internal SDLScreen* screen;
    internal SDL_mutex* mutex;
    internal SDL_cond* cond;
    internal SDL_Thread* readThread;
    internal SDL_Thread* videoThread;
    internal uint audioDevice;
    internal int stopped;
    internal int paused;
    internal int eof;
    internal int seekRequest;
    internal long seekTarget;
    internal int videoStream;
    internal int audioStream;
    internal int subtitleStream;
    internal AVCodecContext* videoCodec;
    internal AVCodecContext* audioCodec;
    internal AVCodecContext* subtitleCodec;
    internal std.cd videoPackets;
    internal std.cd audioPackets;
    internal std.cv subtitles;
    internal VideoPicture picture;
    internal SwsContext* sws;
    internal SwrContext* swr;
    internal byte* audioBuffer;
    internal int audioBufferSize;
    internal int audioBufferIndex;
    internal int audioBufferCapacity;
    internal int audioRate;
    internal int audioChannels;
    internal double audioClock;
    internal double clockBase;
    internal long clockTime;
    internal int videoDone;
    internal int audioDone;
    internal int quitPosted;
    internal int serial;
}

// A picture scaled for the screen: one BGRA plane from av_image_alloc.
internal unsafe struct VideoPicture
{
    internal byte* data;
    internal int linesize;
    internal int width;
    internal int height;
    internal int ready;
    internal double pts;
}

// A subtitle's text, its time on screen in seconds, and its texture once drawn.
[StructLayout(LayoutKind.Sequential, Size = 56)]
internal unsafe struct SubtitlePicture
{
    internal double start;
    internal double end;
    internal sbyte* text;
    internal SDL_Texture* texture;
    internal int width;
    internal int height;
}

// The player's window: its renderer, the video texture, the subtitle font and the video's own size.
[StructLayout(LayoutKind.Sequential, Size = 160)]
internal unsafe struct SDLScreen
{
    internal SDL_Window* window;
    internal SDL_Renderer* renderer;
    internal SDL_Texture* texture;
    internal _TTF_Font* font;
    internal int textureWidth;
    internal int textureHeight;
    internal int videoWidth;
    internal int videoHeight;
    internal int fullScreen;
}

// A .NET Stream read by FFmpeg through an AVIO context.
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal unsafe struct _Stream
{
    // The AVIO buffer; FFmpeg may replace it, so the context's current one is what is released.
    internal struct ah
    {
        internal byte* buffer;
    }

    internal dw stream;
    internal ah buffer;
    internal AVIOContext* avio;
}
