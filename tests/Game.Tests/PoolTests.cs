/*
 * Checks the object pools and the ID allocator using Item objects that count their reset and
 * destory calls, plus the LRU damage-label cache on a real UILabel. A recycled object is reset;
 * one that does not fit is destroyed, or dropped untouched by the keyed pool. ObjPoolGCHolder's
 * GC, or a pool's own gc, destroys whatever is still held.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class PoolTests
{
    /// <summary>
    /// Implements both pool interfaces so one type serves the unkeyed and the keyed pools; k is the
    /// key they file it under.
    /// </summary>
    private class Item : INoKeyPoolObj, IPoolObj<int>
    {
        public int k;
        public int resets;
        public int destroys;
        public int key() { return k; }
        public void reset() { resets++; }
        public void destory() { destroys++; }
    }

    [Fact]
    public void StackPoolKeepsUpToItsSizeAndTheGlobalGcEmptiesIt()
    {
        // Capacity 2: a and b are kept and c overflows, so all three are reset but only c is
        // destroyed; alloc then returns the last one kept, b, as a stack does.
        StackObjPool pool = new StackObjPool(2);
        Item a = new Item(), b = new Item(), c = new Item();
        pool.recycle(a);
        pool.recycle(b);
        pool.recycle(c);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { a.resets, b.resets, c.resets });
        Assert.Equal(new[] { 0, 0, 1 }, new[] { a.destroys, b.destroys, c.destroys });
        Assert.Same(b, pool.alloc());

        // Only a is still pooled, so the global GC destroys it and leaves the pool empty; b was
        // handed out and is untouched.
        ObjPoolGCHolder.instance.GC();
        Assert.Equal(1, a.destroys);
        Assert.Null(pool.alloc());
    }

    [Fact]
    public void KeyedPoolsHandOutByKeyAndDropWhatTheyCannotHold()
    {
        // One slot per key: the second key-7 item is refused without being destroyed, an unused
        // key gives null, and key 7 is empty after one alloc.
        DicObjPool<int> dic = new DicObjPool<int>(1);
        Item first = new Item { k = 7 }, second = new Item { k = 7 };
        dic.recycle(first);
        dic.recycle(second);
        Assert.Null(dic.alloc(3));
        Assert.Same(first, dic.alloc(7));
        Assert.Null(dic.alloc(7));
        Assert.Equal(0, second.destroys);

        // With 12 as the first argument, the test expects key 12 not to be stored while key 11 is;
        // gc then destroys kept and leaves nothing to allocate.
        ObjArrayPool array = new ObjArrayPool(12, 50);
        Item outOfRange = new Item { k = 12 }, kept = new Item { k = 11 };
        array.recycle(outOfRange);
        array.recycle(kept);
        Assert.Null(array.alloc(12));
        array.gc();
        Assert.Equal(1, kept.destroys);
        Assert.Null(array.alloc(11));
    }

    [Fact]
    public void IdAllocatorReusesCollectedIdsAndClearKeepsTheCounter()
    {
        // Counting starts at 1, and a collected ID is handed out before a new one: 1 comes back,
        // then 3. Clear drops the collected 2 but keeps the counter, so the next ID is 4.
        IDAllocer_Int64 ids = new IDAllocer_Int64(1);
        Assert.Equal(1, ids.AllocID());
        Assert.Equal(2, ids.AllocID());
        ids.Collect(1);
        Assert.Equal(1, ids.AllocID());
        Assert.Equal(3, ids.AllocID());
        ids.Collect(2);
        ids.Clear();
        Assert.Equal(4, ids.AllocID());
    }

    [Fact]
    public void DamageCacheReusesItsLabelsFromTheHeadAndHidesThemAfterTheirLife()
    {
        EngineHost.Reset();
        GameObject go = new GameObject("damage");
        UILabel label = go.AddComponent<UILabel>();
        // The label starts inactive, so go.activeSelf shows whether the cache has shown or hidden
        // it.
        go.SetActive(false);
        // A single-label cache: the number 120 is shown as "-120", and the text insert reuses that
        // label from the head, so Used stays 1; after a 0.6 s step, two updates hide it.
        LRUcache cache = new LRUcache(new ArrayList { go.transform }, 1);

        cache.insert(Vector3.zero, Vector3.one, Vector3.one, 120, Color.red, 0.2f);
        Assert.Equal("-120", label.text);
        cache.insert(Vector3.zero, Vector3.one, Vector3.one, "miss", Color.red, 0, 0.2f);
        Assert.Equal("miss", label.text);
        Assert.True(go.activeSelf);
        Assert.Equal(1, cache.Used);

        EngineHost.Step(0.6f);
        cache.update();
        cache.update();
        Assert.False(go.activeSelf);
        Assert.Equal(0, cache.Used);
    }
}
