/*
 * Holds DocumentKey markers keyed by name, without regard to case, until a caller takes them by
 * path or takes all of them at once. Take and TakeAll remove whatever they return.
 */
using System;
using System.Collections.Generic;

static class PendingRegistry
{
  private static Dictionary<string, DocumentKey> markersDictionary = new Dictionary<string, DocumentKey>();

  public static void Register(DocumentKey marker)
  {
    // Keys are lowercased with the invariant culture, and a null name becomes the empty key; a
    // later marker with the same name replaces the earlier one.
    markersDictionary[(marker.GetName() ?? String.Empty).ToLowerInvariant()] = marker;
  }

  public static DocumentKey Take(string filePath)
  {
    filePath = (filePath ?? String.Empty).ToLowerInvariant();
    DocumentKey result;
    if (markersDictionary.TryGetValue(filePath, out result))
    {
      markersDictionary.Remove(filePath);
      return result;
    }
    // Returns null when no marker is registered under that path.
    return null;
  }

  public static DocumentKey[] TakeAll()
  {
    var result = new DocumentKey[markersDictionary.Count];
    markersDictionary.Values.CopyTo(result, 0);
    markersDictionary.Clear();
    return result;
  }
}
