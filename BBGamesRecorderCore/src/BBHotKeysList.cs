using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BBGamesRecorderCore
{
  /// <summary>
  /// Hotkey texts by name. Reading a name that is not there throws. XmlSerializer stores it as a
  /// list of BBHotKeyItem and adds them back with Add, which replaces an item of the same name.
  /// </summary>
  public class BBHotKeysList : IEnumerable<BBHotKeyItem>
  {
    private readonly Dictionary<string, string> keys = new Dictionary<string, string>();

    public string this[string name]
    {
      get { return keys[name]; }
      set { keys[name] = value; }
    }

    public void Add(BBHotKeyItem item)
    {
      keys[item.Name] = item.Keys;
    }

    public void Add(string name, string hotKey)
    {
      keys[name] = hotKey;
    }

    public IEnumerator<BBHotKeyItem> GetEnumerator()
    {
      return keys.Select(x => new BBHotKeyItem { Name = x.Key, Keys = x.Value }).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  public class BBHotKeyItem
  {
    public string Name { get; set; }
    public string Keys { get; set; }
  }
}
