/*
 * Tests the module's start-up and shut-down code, its reference-counted lock, handle slots, key
 * mapping and token-based function pointers, then frees containers and player objects one at a
 * time. Every test reads and writes the same static fields of Module1. Tests that change those
 * fields put the values back afterwards, and the assembly attribute runs the tests one at a time
 * so none sees another's changes.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class ModuleTests
{
    private static int exitCalls;

    private static void CountExit()
    {
        exitCalls++;
    }

    /// <summary>
    /// Appends CountExit to an exit list whose end pointer is stored encoded. It decodes the end,
    /// writes the encoded function pointer into that slot, then stores the encoded address one slot
    /// further on as the new end. Nothing here grows the list, so that slot must already lie within
    /// the list's room.
    /// </summary>
    private static void AddExit(ref void* end)
    {
        void** last = (void**)Module1.DecodePointer(end);
        *last = Module1.EncodePointer((void*)(delegate*<void>)&CountExit);
        end = Module1.EncodePointer(last + 1);
    }

    private static void StartModule()
    {
        LanguageSupport support;
        Module1.ConstructLanguageSupport(&support);
        Module1.Initialize(&support);
        Module1.DestroyLanguageSupport(&support);
    }

    [Fact]
    public void StartUpSetsUpTheModule()
    {
        Assert.True(Module1.GetInitializedFlag());
        Assert.True(Module1.IsLockInitialized());
        Assert.Equal(32uL, Module1.aag);
        Assert.Equal(32uL, Module1.__exit_list_size_app_domain);
        Assert.False(Module1.CheckInitializationState());
    }

    [Fact]
    public void FailedStageNamesItselfAndUndoesItsReference()
    {
        int references = Module1.zs;
        Module1.zy = false;
        Module1.__exit_list_size_app_domain = 0;
        // With these three values, Initialize throws. The finally block puts back the values the
        // first test checks, so tests that run later still see a loaded module.
        Module1.__scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_initializing;
        try
        {
            ModuleLoadException e = Assert.Throws<ModuleLoadException>(StartModule);
            Assert.Equal("The C++ module failed to load during appdomain initialization.\n", e.Message);
            Assert.IsType<InvalidOperationException>(e.InnerException);
            Assert.Equal(references, Module1.zs);
        }
        finally
        {
            Module1.__scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_initialized;
            Module1.__exit_list_size_app_domain = 32;
            Module1.zy = true;
        }
    }

    [Fact]
    public void ShutDownRunsEachExitListOnceThenStartsAgain()
    {
        // One CountExit goes on each of the two exit lists. A count of 2 after two unloads means
        // each list ran once and the second DomainUnload ran nothing.
        exitCalls = 0;
        AddExit(ref Module1.__onexitend_app_domain);
        AddExit(ref Module1.aaj);
        Module1.DomainUnload(null, EventArgs.Empty);
        Module1.DomainUnload(null, EventArgs.Empty);
        Assert.Equal(2, exitCalls);
        Assert.False(Module1.IsLockInitialized());
        Assert.True(Module1.CheckInitializationState());
        Module1.zn = 0;
        StartModule();
        Assert.True(Module1.IsLockInitialized());
        Assert.Equal(2, Module1.aai);
    }

    [Fact]
    public void LockCountsItsReferences()
    {
        // The lock counts its references: this call adds one to the one that start-up holds, so
        // after TerminateLock drops it the lock is still initialized.
        Assert.True(Module1.InitializeLock());
        Assert.True(Module1.TryEnterLock());
        Assert.True(Module1.TryExitLock());
        Module1.TerminateLock();
        Assert.True(Module1.IsLockInitialized());
        // With its handle zeroed, the lock reads as absent and cannot be entered; the handle is
        // then put back for later tests.
        long handle = Module1.aah;
        Module1.aah = 0;
        Assert.Null(Module1.GetLockHandle());
        Assert.False(Module1.TryEnterLock());
        Module1.aah = handle;
    }

    [Fact]
    public void HandleSlotsKeepTheirObjects()
    {
        dw slot;
        Module1.InitStreamHandle(&slot);
        Stream stream = new MemoryStream();
        Module1.SetStream(&slot, stream);
        Assert.Same(stream, Module1.GetStream(&slot));
        Module1.FreeStreamHandle(&slot);
        Assert.Equal(0L, slot.handle);
        du value;
        Module1.InitValueTypeHandle(&value);
        Module1.SetValueTypeHandle(&value, 42);
        Assert.Equal(42, Module1.GetValueTypeHandleTarget(&value));
        Module1.FreeValueTypeHandle(&value);
    }

    [Fact]
    public void KeysMapToSdlKeycodes()
    {
        // Letters map to SDL's lower-case keycodes (A gives 97, 'a') and Escape gives 27. F1 gives
        // its scancode 58 with bit 30 set, which is 1073741882. ShiftKey and LShiftKey share one
        // code, and a key with no mapping, such as Attn, gives 0.
        Assert.Equal(97, Module1.ToSdlKeycode(Keys.A));
        Assert.Equal(27, Module1.ToSdlKeycode(Keys.Escape));
        Assert.Equal(1073741882, Module1.ToSdlKeycode(Keys.F1));
        Assert.Equal(Module1.ToSdlKeycode(Keys.ShiftKey), Module1.ToSdlKeycode(Keys.LShiftKey));
        Assert.Equal(0, Module1.ToSdlKeycode(Keys.Attn));
    }

    [Fact]
    public void FunctionPointerResolvesFromItsToken()
    {
        // The method's metadata token is passed in place of a function pointer, and
        // ResolveFunctionPointer must turn it into the same address the runtime gives for that
        // method.
        var method = typeof(Module1).GetMethod("NoOp", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        void* pointer = Module1.ResolveFunctionPointer((delegate*<void*>)method.MetadataToken);
        Assert.Equal(method.MethodHandle.GetFunctionPointer(), (IntPtr)pointer);
    }
}

public unsafe class FreeingTests
{
    [Fact]
    public void ContainersAndPlayerObjectsAreFreed()
    {
        std.cd list;
        // Values 1 to 3 go in at the back and 1 comes out first, which leaves 2 nodes for
        // DestroySecondList.
        Module1.ListInit((void**)&list, 40uL);
        for (long i = 1; i <= 3; i++)
        {
            Module1.ListPushBack((void**)&list, 40uL, (void*)i);
        }
        Assert.Equal(1L, (long)Module1.ListPopFront((void**)&list, 40uL));
        Assert.Equal(2uL, list._Mypair._Mysize);
        Module1.DestroySecondList(&list);

        std.cb tree = default;
        Module1.SetKeyHandler((std.dx*)&tree, 27, &Module1.OnStopEvent);
        Module1.SetKeyHandler((std.dx*)&tree, 32, &Module1.OnCommandEvent);
        // Setting key 27 again replaces its handler rather than adding a node. The tree therefore
        // keeps 2 entries, 27 finds the newer handler, and key 8, never set, finds null.
        Module1.SetKeyHandler((std.dx*)&tree, 27, &Module1.OnIgnoredEvent);
        Assert.Equal(2uL, tree._Mypair._Mysize);
        Assert.True(Module1.FindKeyHandler((std.dx*)&tree, 27) == (delegate*<_FFplayer._FFplayerFuncs*, SDL_Event*, int>)&Module1.OnIgnoredEvent);
        Assert.True(Module1.FindKeyHandler((std.dx*)&tree, 8) == null);
        Module1.DestroyTree(&tree);

        // An owned array keeps its count just before it; the block is freed from there.
        long* block = (long*)Module1.@new(24uL);
        // The 24 bytes hold an 8-byte count followed by two 8-byte elements, and the pointer
        // handed over starts just after the count.
        block[0] = 2;
        long owned = (long)(block + 1);
        Module1.DestroyOwnedPointer((std.dr*)&owned);

        VideoPicture picture = default;
        Module1.av_image_alloc(&picture.data, &picture.linesize, 16, 16, AVPixelFormat.AV_PIX_FMT_BGRA, 1);
        Module1.DestroyVideoPicture(&picture);
        Assert.True(picture.data == null);

        SubtitlePicture* subtitle = (SubtitlePicture*)Module1.@new(56uL);
        *subtitle = default;
        subtitle->text = Module1.NewUtf8("text");
        // Called with 0, DeleteSubtitlePicture frees the text and sets it to null while the test
        // can still read the block; the block then goes back through the call with 1.
        Module1.DeleteSubtitlePicture(subtitle, 0u);
        Assert.True(subtitle->text == null);
        Module1.DeleteSubtitlePicture(subtitle, 1u);

        _Stream* stream = Module1.NewStream(new System.IO.MemoryStream());
        Module1.DeleteStream(stream, 0u);
        Assert.Equal(0L, stream->stream.handle);
        Assert.True(stream->avio == null);
        Module1.delete(stream, 40uL);
    }
}
