// Stand-in for the Unity engine's web access, textures and resources, written from what the project's
// scripts call. WWW goes to the network over HTTP, reads file:// addresses from disk and resolves relative
// addresses against the page, as a web player does; images are PNG or JPEG; asset bundles and levels are
// objects the host registered under their names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine {
	public enum TextureFormat { RGB24 = 3 }
	public enum FilterMode { Bilinear = 1, Trilinear = 2 }

	public class Texture : Object {
		public FilterMode filterMode = FilterMode.Bilinear;
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	// Pixels are kept as RGBA bytes, bottom row first, as Unity counts y.
	public class Texture2D : Texture {
		int w, h;
		byte[] pixels;
		public Texture2D(int width, int height) { w = width; h = height; pixels = new byte[w * h * 4]; }
		/// <summary>
		/// The format and mipmap arguments are ignored here: pixels stay four-byte RGBA with no mip
		/// levels, where Unity keeps the texture in the requested format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public override int width { get { return w; } }
		public override int height { get { return h; } }
		public bool LoadImage(byte[] data) {
			try {
				ImageResult img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				w = img.Width; h = img.Height; pixels = new byte[w * h * 4];
				for (int row = 0; row < h; row++) Array.Copy(img.Data, (h - 1 - row) * w * 4, pixels, row * w * 4, w * 4);
				return true;
			} catch (Exception) {
				return false;
			}
		}
		public Color GetPixel(int x, int y) {
			x = Math.Min(Math.Max(x, 0), w - 1); y = Math.Min(Math.Max(y, 0), h - 1);
			int i = (y * w + x) * 4;
			return new Color(pixels[i] / 255f, pixels[i + 1] / 255f, pixels[i + 2] / 255f, pixels[i + 3] / 255f);
		}
		// The stand-in's screen is blank: what is read is opaque black.
		public void ReadPixels(Rect source, int destX, int destY) {
			for (int y = destY; y < Math.Min(h, destY + (int)source.height); y++)
				for (int x = destX; x < Math.Min(w, destX + (int)source.width); x++) {
					int i = (y * w + x) * 4;
					pixels[i] = pixels[i + 1] = pixels[i + 2] = 0; pixels[i + 3] = 255;
				}
		}
		/// <summary>
		/// Both Apply overloads do nothing in this stub, where Unity uploads the changed pixels to
		/// the graphics card.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		// A new size loses the pixels, as in Unity.
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) {
			if (width != w || height != h) { w = width; h = height; pixels = new byte[w * h * 4]; }
			return true;
		}
		public byte[] EncodeToPNG() {
			byte[] top = new byte[pixels.Length];
			for (int row = 0; row < h; row++) Array.Copy(pixels, (h - 1 - row) * w * 4, top, row * w * 4, w * 4);
			using (MemoryStream s = new MemoryStream()) {
				new ImageWriter().WritePng(top, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s);
				return s.ToArray();
			}
		}
	}

	public class RenderTexture : Texture {
		public static RenderTexture active;
	}

	public class AssetBundle : Object {
		internal static readonly HashSet<string> loaded = new HashSet<string>();
		Object main;
		public Object mainAsset { get { return main; } }
		public void Unload(bool unloadAllLoadedObjects) { main = null; loaded.Remove(name); }
		internal static AssetBundle For(string file) {
			Object o;
			if (!Engine.assets.TryGetValue(file, out o)) return null;
			loaded.Add(file);
			return new AssetBundle { main = o, name = file };
		}
	}

	// Images from the host's Resources folder by name without extension, and prefabs the host registered.
	public static class Resources {
		internal static string folder = "Resources";
		static readonly Dictionary<string, Texture2D> loaded = new Dictionary<string, Texture2D>();
		static Texture2D Image(string file) {
			Texture2D t;
			if (loaded.TryGetValue(file, out t)) return t;
			t = new Texture2D(2, 2);
			t.LoadImage(File.ReadAllBytes(file));
			t.name = Path.GetFileNameWithoutExtension(file);
			return loaded[file] = t;
		}
		static string[] Images(string dir) {
			return Directory.Exists(dir) ? Directory.GetFiles(dir).Where(f => f.EndsWith(".png") || f.EndsWith(".jpg")).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
		}
		public static Object Load(string path, Type systemTypeInstance) {
			if (typeof(Texture).IsAssignableFrom(systemTypeInstance)) {
				string dir = Path.Combine(folder, Path.GetDirectoryName(path) ?? "");
				string f = Images(dir).FirstOrDefault(x => Path.GetFileNameWithoutExtension(x) == Path.GetFileName(path));
				return f == null ? null : Image(f);
			}
			Object o;
			return Engine.assets.TryGetValue(path, out o) && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
		public static Object[] LoadAll(string path, Type systemTypeInstance) {
			return Images(Path.Combine(folder, path)).Select(f => (Object)Image(f)).ToArray();
		}
	}

	public sealed class WWWForm {
		internal readonly MultipartFormDataContent content = new MultipartFormDataContent();
		public void AddField(string fieldName, string value) { content.Add(new StringContent(value), fieldName); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) {
			ByteArrayContent b = new ByteArrayContent(contents);
			b.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
			content.Add(b, fieldName, fileName);
		}
	}

	// A request started in one frame is done in the next, so runs repeat.
	public sealed class WWW : IDisposable {
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static readonly List<WWW> pending = new List<WWW>();
		readonly string address;
		Task task;
		bool done;
		byte[] body;
		string err;
		Texture2D tex;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form) {
			address = url;
			Uri uri;
			if (url.StartsWith("file://")) {
				string path = new Uri(url).LocalPath;
				if (File.Exists(path)) body = File.ReadAllBytes(path);
				else err = "Couldn't open file " + path;
				done = true;
			} else if (!Uri.TryCreate(Application.absoluteURL, UriKind.Absolute, out uri) || !Uri.TryCreate(uri, url, out uri)) {
				err = "Malformed URL: " + url; done = true;
			} else if (uri.Scheme != "http" && uri.Scheme != "https") {
				err = "Couldn't resolve " + url; done = true;
			} else {
				task = Fetch(uri, form);
				pending.Add(this);
			}
		}
		async Task Fetch(Uri uri, WWWForm form) {
			try {
				HttpResponseMessage r = form == null ? await http.GetAsync(uri) : await http.PostAsync(uri, form.content);
				body = await r.Content.ReadAsByteArrayAsync();
				if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
			} catch (Exception e) {
				err = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}
		// Called by the engine at the start of each frame.
		internal static void Complete() {
			foreach (WWW w in pending.ToArray()) { w.task.Wait(); w.done = true; }
			pending.Clear();
		}

		public bool isDone { get { return done; } }
		/// <summary>
		/// Progress jumps straight from 0 to 1 when the request completes, where Unity reports the
		/// fraction downloaded in between.
		/// </summary>
		public float progress { get { return done ? 1 : 0; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done && body != null ? body : new byte[0]; } }
		public string data { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture {
			get {
				if (tex == null) { tex = new Texture2D(8, 8); tex.LoadImage(bytes); }
				return tex;
			}
		}
		public AssetBundle assetBundle { get { return done && err == null ? AssetBundle.For(Path.GetFileName(address)) : null; } }
		/// <summary>
		/// Dispose does nothing here, where Unity aborts a download still running and frees the
		/// request.
		/// </summary>
		public void Dispose() { }
	}
}
