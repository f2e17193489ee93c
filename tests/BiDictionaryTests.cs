/*
 * Checks that BiDictionary, looked up by key or by value, keeps both directions in step through
 * adds and removals.
 */
using System;
using Xunit;

// Pending login requests rest on BiDictionary keeping both sides in step.
public class BiDictionaryTests
{
    [Fact]
    public void AddAndRemoveKeepBothSidesInStep()
    {
        var map = new BiDictionary<int, string>(4);
        map.Add(1, "alice");
        map.Add(2, "bob");
        string name; int id;
        Assert.True(map.TryGetValue(1, out name));
        Assert.Equal("alice", name);
        Assert.True(map.TryGetValue("bob", out id));
        Assert.Equal(2, id);

        Assert.True(map.RemoveByKey(1));
        Assert.False(map.ContainsValue("alice"));
        Assert.True(map.RemoveByValue("bob"));
        Assert.False(map.ContainsKey(2));
        Assert.False(map.RemoveByKey(2));
        // After both removals, key 2 and value alice are free again and can form a new pair.
        map.Add(2, "alice");
        // A duplicate key throws and leaves no trace of its value on the other side.
        Assert.Throws<ArgumentException>(() => map.Add(2, "carol"));
        Assert.False(map.ContainsValue("carol"));
    }
}
