// The C and C++ runtime's types that the module's signatures name. The module frees the
// containers by their addresses and node sizes; only the layouts it walks have fields.
using System.Runtime.InteropServices;

internal struct _iobuf { }

internal struct _s__ThrowInfo { }

internal struct __std_type_info_data { }

internal struct __std_exception_data { }

internal struct _EXCEPTION_POINTERS { }

internal struct type_info { }

namespace a
{
    internal struct gd { }
}

namespace b
{
}

namespace msclr.interop.details
{
    internal struct bw { }
}

namespace std
{
    internal struct _Container_base12 { }
    internal struct _Iterator_base12 { }
    internal struct _Ref_count_base { }

    // Lists: a head node that links to itself when empty; every node is _Next, _Prev, value.
    internal unsafe struct dj { internal fb* _Myhead; internal ulong _Mysize; }
    internal unsafe struct dh { internal et* _Myhead; internal ulong _Mysize; }
    internal unsafe struct df { internal ew* _Myhead; internal ulong _Mysize; }
    internal unsafe struct dd { internal et* _Myhead; internal ulong _Mysize; }
    internal unsafe struct da { internal eg* _Myhead; internal ulong _Mysize; }

    [StructLayout(LayoutKind.Sequential, Size = 48)] internal struct fb { }
    [StructLayout(LayoutKind.Sequential, Size = 40)] internal struct et { }
    [StructLayout(LayoutKind.Sequential, Size = 56)] internal struct ew { }
    [StructLayout(LayoutKind.Sequential, Size = 48)] internal struct eg { }

    // The key map: a binary tree of 48-byte nodes, keycode to handler.
    internal unsafe struct dx { internal em* _Myroot; internal ulong _Mysize; }

    [StructLayout(LayoutKind.Sequential, Size = 48)]
    internal unsafe struct em
    {
        internal em* _Left;
        internal em* _Parent;
        internal em* _Right;
        internal long _Color;
        internal int _Key;
        internal void* _Myval;
    }

    // The containers that the Destroy* helpers take; each holds its list or tree first.
    internal struct ca { internal dj _Mypair; }
    internal struct cb { internal dx _Mypair; }
    internal struct cd { internal dh _Mypair; }
    internal struct ce { internal df _Mypair; }
    internal struct cf { internal dd _Mypair; }
    internal struct cv { internal da _Mypair; }
    internal struct ci { }
    internal struct cj { }
    internal struct cu { }
    internal struct cw { }
    internal struct dr { }
    internal struct bm { }
    internal struct bx { }
    internal struct eb { }
    internal struct ec { }
    internal struct ed { }
    internal struct ee { internal struct _Bxty { } }
    internal struct ef { }
    internal struct eh { }
    internal struct ei { }
    internal struct ek { }
    internal struct el { }
    internal struct en { }
    internal struct eo { }
    internal struct er { }
    internal struct es { }
    internal struct eu { }
    internal struct ev { }
    internal struct ex { }
    internal struct ey { }
    internal struct ez { }
    internal struct fa { }
    internal struct fc { }
    internal struct fd { }
    internal struct fk { }
    internal struct fl { }
    internal struct fm { }
    internal struct fo { }
    internal struct fp { }
    internal struct fq { }
    internal struct fr { }
    internal struct fs { }
    internal struct ft { }
    internal struct fu { }
    internal struct fv { }
    internal struct gl { }
}
