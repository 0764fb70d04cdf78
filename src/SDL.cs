// SDL2 and SDL2_ttf types as the module sees them: opaque handles, and the fields it reads.
using System.Runtime.InteropServices;

internal enum SDL_BlendMode { SDL_BLENDMODE_NONE, SDL_BLENDMODE_BLEND }

internal enum SDL_bool { SDL_FALSE, SDL_TRUE }

internal enum SDL_ThreadPriority { SDL_THREAD_PRIORITY_LOW, SDL_THREAD_PRIORITY_NORMAL, SDL_THREAD_PRIORITY_HIGH }

internal struct SDL_Color
{
    internal byte r;
    internal byte g;
    internal byte b;
    internal byte a;
}

internal struct SDL_Rect
{
    internal int x;
    internal int y;
    internal int w;
    internal int h;
}

internal unsafe struct SDL_AudioSpec
{
    internal int freq;
    internal ushort format;
    internal byte channels;
    internal byte silence;
    internal ushort samples;
    internal ushort padding;
    internal uint size;
    internal void* callback;
    internal void* userdata;
}

// A 56-byte union; the module reads the type, a window event's kind, a key's keycode and a
// user event's code and first pointer.
[StructLayout(LayoutKind.Explicit, Size = 56)]
internal unsafe struct SDL_Event
{
    [FieldOffset(0)] internal uint type;
    [FieldOffset(12)] internal byte windowEvent;
    [FieldOffset(12)] internal int userCode;
    [FieldOffset(16)] internal void* userData1;
    [FieldOffset(20)] internal int keySym;
}

internal unsafe struct SDL_Surface
{
    internal uint flags;
    internal void* format;
    internal int w;
    internal int h;
}

internal struct SDL_PixelFormat { }

internal struct SDL_RWops { }

internal struct SDL_Renderer { }

internal struct SDL_Texture { }

internal struct SDL_Thread { }

internal struct SDL_Window { }

internal struct SDL_cond { }

internal struct SDL_mutex { }

internal struct _TTF_Font { }
