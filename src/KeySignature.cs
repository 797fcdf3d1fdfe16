/*
 * Describes one key signature: a name, whether it uses sharps, a list of keys and a separate list
 * of the keys that carry a sharp or flat. Both lists are created once in the constructors and
 * never replaced. The setters copy items into these lists, and the getters return the lists
 * themselves, so callers can edit them in place.
 */
namespace MyMusicTutor
{
  using System.Collections.Generic;

  public class KeySignature
  {
    public bool ContainsSharps { get; set; }
    public List<string> Keys { get { return _keys; } }
    public List<string> SharpOrFlatKeys
    {
      get { return _sharpOrFlatKeys; }
    }
    public string SignatureName { get; set; }

    public KeySignature()
    {
      _keys = new List<string>();
      _sharpOrFlatKeys = new List<string>();
    }

    public KeySignature(string signatureName,
                        List<string> keysList,
                        bool containsSharps,
                        List<string> sharpsOrFlatKeysList)
    {
      _keys = new List<string>();
      _sharpOrFlatKeys = new List<string>();

      ContainsSharps = containsSharps;
      SetKeys(keysList);
      SetSharpOrFlatKeys(sharpsOrFlatKeysList);
      SignatureName = signatureName;
    }

    /// <summary>
    /// Replaces the list's contents with a copy of keys. A null argument leaves the current
    /// contents unchanged. SetSharpOrFlatKeys follows the same rule.
    /// </summary>
    public void SetKeys(List<string> keys)
    {
      if ((keys == null) || (_keys == null))
        return;

      _keys.Clear();
      _keys.AddRange(keys);
    }

    public void SetSharpOrFlatKeys(List<string> sharpOrFlatKeys)
    {
      if ((sharpOrFlatKeys == null) || (_sharpOrFlatKeys == null))
        return;

      _sharpOrFlatKeys.Clear();
      _sharpOrFlatKeys.AddRange(sharpOrFlatKeys);
    }

    private List<string> _keys;
    private List<string> _sharpOrFlatKeys;
  }
}
