using System;
using System.Collections.Generic;

/// A dictionary a scene can hold (the base of the *Dictionary fields the controllers declare).
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
