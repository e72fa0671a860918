// Stand-in for AYellowpaper.SerializedCollections (no Unity editor here): a dictionary the inspector could edit.
using System;
using System.Collections.Generic;

namespace AYellowpaper.SerializedCollections
{
    [Serializable]
    public class SerializedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
