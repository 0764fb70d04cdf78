// The containers' destructors, and the list and tree operations that the player's queues and
// key map use. A list is its head node and size; each node is _Next, _Prev and one value.
internal unsafe partial class Module1
{
    internal static void agu(std.dj* p)
    {
        FreeList(p->_Myhead, 48uL);
    }

    internal static void agq(std.dh* p)
    {
        FreeList(p->_Myhead, 40uL);
    }

    internal static void agp(std.df* p)
    {
        FreeList(p->_Myhead, 56uL);
    }

    internal static void agn(std.dd* p)
    {
        FreeList(p->_Myhead, 40uL);
    }

    internal static void afy(std.da* p)
    {
        FreeList(p->_Myhead, 48uL);
    }

    internal static void aig(std.dx* p)
    {
        FreeTree(p->_Myroot);
    }

    // Array-deleting destructor: bit 1 marks an array, whose count is kept just before it;
    // bit 0 frees the memory.
    internal static void* adx(long p, uint flags)
    {
        void* block = (flags & 2u) != 0 ? (void*)(p - 8) : (void*)p;
        if ((flags & 1u) != 0)
        {
            delete(block);
        }
        return block;
    }

    internal static void FreeList(void* head, ulong nodeSize)
    {
        if (head == null)
        {
            return;
        }
        void** node = *(void***)head;
        while (node != head)
        {
            void** next = (void**)node[0];
            aaq(node, 1uL, nodeSize);
            node = next;
        }
        aaq(head, 1uL, nodeSize);
    }

    internal static void FreeTree(std.em* node)
    {
        if (node != null)
        {
            FreeTree(node->_Left);
            FreeTree(node->_Right);
            aaq(node, 1uL, 48uL);
        }
    }

    // list points at a list's head and size.
    internal static void ListInit(void** list, ulong nodeSize)
    {
        void** head = (void**)@new(nodeSize);
        head[0] = head;
        head[1] = head;
        list[0] = head;
        list[1] = null;
    }

    internal static void ListPushBack(void** list, ulong nodeSize, void* value)
    {
        void** head = (void**)list[0];
        void** node = (void**)@new(nodeSize);
        node[0] = head;
        node[1] = head[1];
        node[2] = value;
        ((void**)head[1])[0] = node;
        head[1] = node;
        ((ulong*)list)[1]++;
    }

    internal static void* ListFront(void** list)
    {
        void** head = (void**)list[0];
        return head[0] == head ? null : ((void**)head[0])[2];
    }

    internal static void* ListPopFront(void** list, ulong nodeSize)
    {
        void** head = (void**)list[0];
        void** node = (void**)head[0];
        if (node == head)
        {
            return null;
        }
        head[0] = node[0];
        ((void**)node[0])[1] = head;
        void* value = node[2];
        aaq(node, 1uL, nodeSize);
        ((ulong*)list)[1]--;
        return value;
    }

    // The key map keeps one handler a keycode; a later binding of the same key replaces it.
    internal static void SetKeyHandler(std.dx* map, int key, delegate*<_FFplayer._FFplayerFuncs*, SDL_Event*, int> handler)
    {
        std.em** link = &map->_Myroot;
        std.em* parent = null;
        while (*link != null && (*link)->_Key != key)
        {
            parent = *link;
            link = key < parent->_Key ? &parent->_Left : &parent->_Right;
        }
        if (*link == null)
        {
            std.em* node = (std.em*)@new(48uL);
            *node = default;
            node->_Parent = parent;
            node->_Key = key;
            *link = node;
            map->_Mysize++;
        }
        (*link)->_Myval = handler;
    }

    internal static delegate*<_FFplayer._FFplayerFuncs*, SDL_Event*, int> FindKeyHandler(std.dx* map, int key)
    {
        std.em* node = map->_Myroot;
        while (node != null && node->_Key != key)
        {
            node = key < node->_Key ? node->_Left : node->_Right;
        }
        return node == null ? null : (delegate*<_FFplayer._FFplayerFuncs*, SDL_Event*, int>)node->_Myval;
    }
}
