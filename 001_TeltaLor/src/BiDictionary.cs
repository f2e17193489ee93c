/*
 * Two-way map that keeps a forward and a reverse dictionary in step. Lookups go to one side. Adds
 * and removals always update both sides, so each key has one value and each value has one key.
 */
using System.Collections.Generic;

/// <summary>
/// BiDicitonary, as Dictionary but adds inverted mapping, each key is unique and each value is unique
/// </summary>
public class BiDictionary<T, V> {
    private Dictionary<T, V> direct;
    private Dictionary<V, T> indirect;    

	public BiDictionary(int capacity) {
        direct = new Dictionary<T, V>(capacity);
        indirect = new Dictionary<V, T>(capacity);
	}
	
	/// <summary>
    /// Adds key-value
	/// </summary>
    public void Add(T key, V value)
	{
        // A duplicate key or value makes this throw before either dictionary has changed.
        if (indirect.ContainsKey(value))
            throw new System.ArgumentException("An item with the same value has already been added.");
        direct.Add(key, value);
        indirect.Add(value, key);
	}

    /// <summary>
    /// Get value for key
    /// </summary>
    public bool TryGetValue(T key, out V value)
    {
        // When T and V are the same type, calls to these two overloads are ambiguous and will not
        // compile.
        return direct.TryGetValue(key, out value);
    }
    
    /// <summary>
    /// Get key for value
    /// </summary>
    public bool TryGetValue(V value, out T key)
    {
        return indirect.TryGetValue(value, out key);
    }

    /// <summary>
    /// Contains key?
    /// </summary>
    public bool ContainsKey(T key)
    {
        return direct.ContainsKey(key);
    }

    /// <summary>
    /// Contains Value?
    /// </summary>
    public bool ContainsValue(V value)
    {
        return indirect.ContainsKey(value);
    }

    /// <summary>
    /// Remove By Key
    /// </summary>
    public bool RemoveByKey(T key)
    {
        V value; 
        // The value has to be looked up first because it is the key in the reverse map. An absent
        // key returns false and changes nothing.
        if(direct.TryGetValue(key, out value))
        {
            indirect.Remove(value);
            direct.Remove(key);
            return true;
        }
        else
        {
            return false;
        }  
    }

    /// <summary>
    /// Remove By Value
    /// </summary>
    public bool RemoveByValue(V value)
    {
        T key;
        // Mirrors RemoveByKey. The key found here is used to delete the matching forward entry.
        if (indirect.TryGetValue(value, out key))
        {
            direct.Remove(key);
            indirect.Remove(value);
            return true;
        }
        else
        {
            return false;
        }  
    }
}
