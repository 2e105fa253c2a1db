using UnityEngine;
using System.IO;

public class Settings : MonoBehaviour {
  /// <summary>
  /// Returns the value of the first matching "key:value" line in settings.txt. Lines without
  /// exactly one colon are skipped, and a missing key gives key + " not found".
  /// </summary>
  public static string Load (string key) {
    TextReader reader = new StreamReader("settings.txt");
    string line;
    while((line = reader.ReadLine()) != null) {
      string[] parts = line.Split(':');
      if(parts.Length != 2) continue; // invalid line
      if(parts[0] == key) {
        reader.Close();
        return parts[1];
      }
    }
    reader.Close();
    return key + " not found";
  }
}
