// Stand-in for the Unity engine's rendering, sound, physics, navigation, Android and web parts: they keep their values and draw or sound nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Material : Object
	{
		public Texture2D mainTexture;
		public Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public void SetColor(string property, Color c) { colors[property] = c; }
		public Color GetColor(string property) { return colors[property]; }
		public void SetTextureOffset(string property, Vector2 offset) { offsets[property] = offset; }
		public Vector2 GetTextureOffset(string property) { return offsets[property]; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material mat;
		public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.localScale); } }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Texture2D : Object
	{
		public int width, height;
		public byte[] bytes;
		Color pixel;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// One colour stands for the whole texture: SetPixel ignores x and y, and GetPixel returns
		/// the last colour set. Unity keeps a colour per pixel.
		/// </summary>
		public void SetPixel(int x, int y, Color c) { pixel = c; }
		public Color GetPixel(int x, int y) { return pixel; }
		public void Apply() { }

		/// <summary>
		/// Writes a grayscale PNG of the texture's width and height with every pixel zero, whatever
		/// was set. Unity encodes the texture's colours.
		/// </summary>
		public byte[] EncodeToPNG()
		{
			System.IO.MemoryStream png = new System.IO.MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			BigEndian(header, 0, (uint)width); BigEndian(header, 4, (uint)height);
			header[8] = 8; header[9] = 0;
			Chunk(png, "IHDR", header);
			System.IO.MemoryStream raw = new System.IO.MemoryStream();
			using (System.IO.Compression.ZLibStream z = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[width + 1];
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(System.IO.Stream s, string type, byte[] data)
		{
			byte[] b = new byte[12 + data.Length];
			BigEndian(b, 0, (uint)data.Length);
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			data.CopyTo(b, 8);
			uint crc = 0xffffffff;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
			}
			BigEndian(b, 8 + data.Length, ~crc);
			s.Write(b, 0, b.Length);
		}
	}

	public static class GUI
	{
		public static List<Color> drawn = new List<Color>();
		/// <summary>
		/// Records the texture's colour instead of drawing it.
		/// </summary>
		public static void DrawTexture(Rect position, Texture2D image) { drawn.Add(image.GetPixel(0, 0)); }
	}

	public class AudioClip : Object { }

	public class AudioSource : Component
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal bool Hit(Ray ray, out float distance)
		{
			Vector3 c = transform.position + center, s = size, sc = transform.localScale;
			Vector3 min = c - new Vector3(s.x * sc.x, s.y * sc.y, s.z * sc.z) / 2, max = c + new Vector3(s.x * sc.x, s.y * sc.y, s.z * sc.z) / 2;
			float near = 0, far = float.MaxValue;
			distance = 0;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
				if (near > far) return false;
			}
			distance = near;
			return true;
		}
	}

	public static class Physics
	{
		/// <summary>
		/// Only box colliders can be hit, unlike Unity, which tests every collider type.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.MaxValue); }

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			bool found = false;
			foreach (BoxCollider b in Engine.AllComponents().OfType<BoxCollider>().ToList())
			{
				float d;
				if (!b.enabled || !b.gameObject.activeInHierarchy || !b.Hit(ray, out d) || d > maxDistance) continue;
				if (found && d >= hit.distance) continue;
				found = true;
				hit.distance = d; hit.point = ray.GetPoint(d); hit.collider = b;
			}
			return found;
		}
	}

	public class Camera : Component
	{
		public float fieldOfView = 60;
		public bool enabled = true;

		public Ray ScreenPointToRay(Vector3 p)
		{
			float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2), aspect = (float)Screen.width / Screen.height;
			Vector3 local = new Vector3((2 * p.x / Screen.width - 1) * tan * aspect, (2 * p.y / Screen.height - 1) * tan, 1);
			return new Ray(transform.position, transform.rotation * local);
		}
	}

	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
		public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
	}

	public class NavMeshAgent : MonoBehaviour
	{
		public float speed = 3.5f;
		public Vector3 destination;
		public bool hasPath;

		public bool SetDestination(Vector3 target) { destination = target; hasPath = true; return true; }

		/// <summary>
		/// Always a complete straight path from the agent to the target. Unity searches the
		/// navigation mesh and can fail.
		/// </summary>
		public bool CalculatePath(Vector3 target, NavMeshPath path)
		{
			path.corners = new Vector3[] { transform.position, target };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}

		void Update()
		{
			if (!hasPath) return;
			transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
			if (transform.position == destination) hasPath = false;
		}
	}

	public class AndroidJavaObject
	{
		public static List<string> installedPackages = new List<string>();
		protected string kind;
		public AndroidJavaObject(string kind) { this.kind = kind; }

		/// <summary>
		/// Only the two calls below are answered, and a launch intent exists only for names in
		/// installedPackages. Any other method throws, unlike Unity, which calls into Java.
		/// </summary>
		public T Call<T>(string method, params object[] args) where T : class
		{
			if (method == "getPackageManager") return new AndroidJavaObject("PackageManager") as T;
			if (method == "getLaunchIntentForPackage") return installedPackages.Contains((string)args[0]) ? new AndroidJavaObject("Intent") as T : null;
			throw new InvalidOperationException(kind + "." + method);
		}

		public T GetStatic<T>(string field) where T : class
		{
			if (field == "currentActivity") return new AndroidJavaObject("Activity") as T;
			throw new InvalidOperationException(kind + "." + field);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string name) : base(name) { }
	}

	public class WWW : YieldInstruction
	{
		Task task;
		byte[] data = new byte[0];
		string failure;
		public string url;

		public WWW(string url)
		{
			this.url = url;
			task = Fetch();
		}

		async Task Fetch()
		{
			try
			{
				string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
				HttpClientHandler handler = new HttpClientHandler();
				if (!string.IsNullOrEmpty(proxy)) handler.Proxy = new System.Net.WebProxy(proxy);
				HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(20) };
				HttpResponseMessage response = await client.GetAsync(url);
				data = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e) { failure = e.Message; }
		}

		internal bool Wait() { task.Wait(TimeSpan.FromSeconds(20)); return true; }
		public bool isDone { get { return task.IsCompleted; } }
		public string error { get { Wait(); return failure; } }
		public string text { get { Wait(); return System.Text.Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { Wait(); return data; } }
		public Texture2D texture { get { Wait(); Texture2D t = new Texture2D(2, 2); t.bytes = data; return t; } }
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Plus, Minus, Equals, Comma, Period, Slash,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		KeypadPlus, KeypadMinus, UpArrow, DownArrow, RightArrow, LeftArrow,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, Mouse0, Mouse1
	}
}
