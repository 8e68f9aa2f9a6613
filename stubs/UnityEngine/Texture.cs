// Stands in for the Unity engine's textures, resources and WWW (it can't be had here): images are
// decoded and encoded through the StbImageSharp and StbImageWriteSharp packages.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }
		private byte[] rgba;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			rgba = new byte[width * height * 4];
		}

		/// <summary>
		/// Replaces the size and pixels with those of a PNG or JPG; false where the data is none.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			try
			{
				ImageResult image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				width = image.Width;
				height = image.Height;
				rgba = image.Data;
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		public byte[] EncodeToPNG()
		{
			using(MemoryStream ms = new MemoryStream())
			{
				new ImageWriter().WritePng(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
	}

	public static class Resources
	{
		/// <summary>
		/// Loads Resources/name.png from the program's folder; null where there is none.
		/// </summary>
		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
			Texture2D t = new Texture2D(1, 1);
			if(!File.Exists(file) || !t.LoadImage(File.ReadAllBytes(file)))
			{
				return null;
			}
			t.name = path;
			return t;
		}
	}

	/// <summary>
	/// Loads a file:// or http:// url at once; error is null on success.
	/// </summary>
	public class WWW
	{
		public byte[] bytes;
		public string error;

		public WWW(string url)
		{
			try
			{
				if(url.StartsWith("file://"))
				{
					bytes = File.ReadAllBytes(url.Substring("file://".Length));
				}
				else
				{
					using(HttpClient client = new HttpClient())
					{
						bytes = client.GetByteArrayAsync(url).Result;
					}
				}
			}
			catch(Exception e)
			{
				error = e.GetBaseException().Message;
				bytes = new byte[0];
			}
		}

		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}
	}
}
