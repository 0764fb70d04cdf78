/* Stand-in for the Windows functions that the module's start-up and shut-down call:
   KERNEL32's EncodePointer/DecodePointer and ucrtbase's _cexit. Built into libwinstubs.so;
   ffmodule.dll.config maps those DLL names to it. */
#include <stdint.h>
#include <stdio.h>

/* Pointers kept in the exit lists are stored encoded; a fixed key stands for the process's
   secret, so decoding undoes encoding. */
static const uintptr_t pointer_key = (uintptr_t)0x5a17c3e9b24d6f81ULL;

void *EncodePointer(void *ptr) { return (void *)((uintptr_t)ptr ^ pointer_key); }

void *DecodePointer(void *ptr) { return (void *)((uintptr_t)ptr ^ pointer_key); }

/* Ends the C runtime's part without ending the process: its streams are flushed. */
void _cexit(void) { fflush(NULL); }
