// Stand-in for UnityEngine.Resources, TextAsset, Sprite and RuntimeAnimatorController. Resources.Load
// reads files under EngineHost.ResourcesPath by path without extension, as Unity does: text and
// binary files (.bytes, .txt, ...) become TextAssets, .png/.jpg Texture2Ds. Loaded assets are kept,
// so loading a path again gives the same object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> cache_ = new Dictionary<string, Object>();
		private static readonly string[] textExtensions_ = { ".bytes", ".txt", ".xml", ".json", ".csv", ".html", ".htm", ".yaml" };
		private static readonly string[] imageExtensions_ = { ".png", ".jpg", ".jpeg" };

		/// <summary>The asset at path (relative to the Resources folder, no extension); null when absent.</summary>
		public static Object Load(string path)
		{
			string full = Path.Combine(EngineHost.ResourcesPath, path);
			Object asset;
			if (!cache_.TryGetValue(full, out asset))
			{
				asset = loadFile(Path.GetDirectoryName(full), Path.GetFileName(full));
				cache_[full] = asset;
			}
			return asset;
		}

		/// <summary>Every asset of type T in the folder at path and its subfolders (empty when none).</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> found = new List<T>();
			string dir = Path.Combine(EngineHost.ResourcesPath, path);
			if (Directory.Exists(dir))
			{
				List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
				files.Sort(StringComparer.Ordinal);
				foreach (string file in files)
				{
					string rel = Path.GetRelativePath(EngineHost.ResourcesPath, file);
					Object asset = Load(Path.Combine(Path.GetDirectoryName(rel), Path.GetFileNameWithoutExtension(rel)));
					if (asset is Texture2D tex && typeof(T) == typeof(Sprite))
					{
						asset = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
					}
					if (asset is T t && !found.Contains(t))
					{
						found.Add(t);
					}
				}
			}
			return found.ToArray();
		}

		internal static void clear()
		{
			cache_.Clear();
		}

		private static Object loadFile(string dir, string name)
		{
			if (!Directory.Exists(dir))
			{
				return null;
			}
			foreach (string file in Directory.GetFiles(dir, name + ".*"))
			{
				string ext = Path.GetExtension(file).ToLowerInvariant();
				if (Path.GetFileNameWithoutExtension(file) != name)
				{
					continue;
				}
				if (Array.IndexOf(textExtensions_, ext) >= 0)
				{
					return new TextAsset(File.ReadAllBytes(file)) { name = name };
				}
				if (Array.IndexOf(imageExtensions_, ext) >= 0)
				{
					Texture2D tex = new Texture2D(2, 2) { name = name };
					return tex.LoadImage(File.ReadAllBytes(file)) ? tex : null;
				}
			}
			return null;
		}
	}

	public class TextAsset : Object
	{
		private readonly byte[] bytes_;

		internal TextAsset(byte[] bytes)
		{
			bytes_ = bytes;
		}

		/// <summary>A fresh copy of the file's bytes, as Unity returns.</summary>
		public byte[] bytes
		{
			get { return (byte[])bytes_.Clone(); }
		}

		/// <summary>The file as UTF-8 text.</summary>
		public string text
		{
			get { return new UTF8Encoding(false).GetString(bytes_).TrimStart('\uFEFF'); }
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture.name };
		}
	}

	/// <summary>Animator controllers are Unity editor assets; none can exist here, so LoadAll finds none.</summary>
	public class RuntimeAnimatorController : Object
	{
	}
}
