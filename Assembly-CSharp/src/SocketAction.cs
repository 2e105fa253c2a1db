/*
 * Acts on colon-separated text commands that arrive in OnDataReceived. Artwork creates or moves an
 * artPrefab copy textured from Resources, Color tints a named object, RESET restores wall colours
 * and clears ArtRoot, and DESTROY removes a named object. Vectors travel as three numbers joined
 * by 'x'.
 */
using System;
using UnityEngine;

public class SocketAction : MonoBehaviour {
  public Transform artPrefab;
  /// <summary>
  /// Caches the artwork last handled, so repeated Artwork messages for the same name skip the scene
  /// lookup.
  /// </summary>
  private GameObject lastArtwork;


	// Use this for initialization
	void Start () {	}
	// Update is called once per frame
	void Update () {	}

	public void OnDataReceived(string _data) {
    _data = _data.Trim("\r\n".ToCharArray());
    Console.WriteLine("DATA RECIEVED " + _data);
    if(_data.IndexOf(":") == -1) return;
    string[] split = _data.Split(":"[0]);
    // The fields are name, position, scale and yaw. "Artwork:pic:1x2x3:2x2x1:90" puts "pic" at
    // (1,2,3), scaled (2,2,1) and turned 90 degrees; scale is used only when the object is
    // created.
    if(split[0].IndexOf("Artwork") != -1) {
      Console.WriteLine("Artwork message identified: " + split[1]);
      // A destroyed cached object also tests false in Unity, so it is created again.
      if(!lastArtwork) {
        lastArtwork = CreateArtwork(split[1], split[3]);
        if(lastArtwork) {
          PlaceArtwork(lastArtwork, split[2], split[4]);
        }
      } else if (lastArtwork.name == split[1]) {
        PlaceArtwork(lastArtwork, split[2], split[4]);
      } else {
        GameObject go = GameObject.Find(split[1]);
        if(go) {
          lastArtwork = go;
          PlaceArtwork(go, split[2], split[4]);
        } else {
          lastArtwork = CreateArtwork(split[1], split[3]);
          if(lastArtwork) {
            PlaceArtwork(lastArtwork, split[2], split[4]);
          }
        }
      }

      return;
    }

    if(split[0].IndexOf("Color") != -1) {
      string oName = split[1];
      GameObject go = GameObject.Find(oName);
      Console.WriteLine("COLOR FOR " + oName + " go->" + go);
      if(go) {
        Vector3 pos =  ParseVector3(split[2]);
        // The components are used directly as 0..1 colour channels; "1x0x0" gives red.
        go.renderer.material.color = new Color(pos.x, pos.y, pos.z);
      }
      return;
    }

    if(split[0].IndexOf("RESET") != -1) {
      GameObject go = GameObject.Find("DallerenBase/Meshes/walls");
      if(go) {
        foreach(Transform child in go.transform) {
          if(!child.renderer) continue;
          // Resets each wall renderer to the byte colour (255, 253, 242), scaled to 0..1.
          child.renderer.material.color = new Color(255/255.0f, 253/255.0f, 242/255.0f);
        }
      }
      go = GameObject.Find("ArtRoot");
      if(go) {
        foreach(Transform child in go.transform) {
          Destroy(child.gameObject);
        }
      }
    }
    if(split[0].IndexOf("DESTROY") != -1) {
      GameObject go = GameObject.Find(split[1]);
      if(go) {
        Destroy(go.gameObject);
      }
    }
	}

  GameObject CreateArtwork (string _name, string _scale) {
    Texture2D tex = (Texture2D)Resources.Load(_name, typeof(Texture2D));
    if(!tex) return null;
    // Spawns far off at 10000 on each axis until PlaceArtwork moves it. Nothing is created if
    // Resources has no texture of that name.
    Transform artRoot = (Transform)Instantiate(artPrefab, Vector3.one*10000.0f, Quaternion.identity);
    artRoot.gameObject.name = _name;
    artRoot.localScale = ParseVector3(_scale);
    Transform artMesh = artRoot.Find("ArtMesh");
    if(artMesh) {
      artMesh.renderer.material.SetTexture("_Tex", tex);
    }
    artRoot.parent = GameObject.Find("ArtRoot").transform;
    return artRoot.gameObject;
  }

  void PlaceArtwork (GameObject _artObj, string _pos, string yAngl) {
    Vector3 pos = ParseVector3(_pos);
    Quaternion rot = Quaternion.Euler(0.0f, ConvertStringFloat(yAngl),  0.0f);
    _artObj.transform.position = pos;
    _artObj.transform.rotation = rot;
  }

  Vector3 ParseVector3(string _str) {
    // Expects at least three parts; "1.5x2x0" gives (1.5, 2, 0).
    string[] split = _str.Split("x"[0]);
    float x = ConvertStringFloat(split[0]);
    float y = ConvertStringFloat(split[1]);
    float z = ConvertStringFloat(split[2]);
    return new Vector3(x, y, z);
  }

  Quaternion ParseQuaternion(string _str) {
    string[] split = _str.Split("x"[0]);
    float[] fa = new float[4];
    for (int i=0; i<4; i++) {
      fa[i] = ConvertStringFloat(split[i]);
    }
    return new Quaternion(fa[0], fa[1], fa[2], fa[3]);
  }

  float ConvertStringFloat(string stringVal)
  {
      // Unparseable text yields 0 instead of throwing.
      float ret = 0;

      try
      {
          // A decimal comma reads as a point, so the value is the same whatever the host locale.
          ret = System.Convert.ToSingle(stringVal.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
      }
      catch
      {
      }

      return ret;
  }
}
