// Stand-in for vvvv's plug-in interfaces (vvvv, the host program, can't be had here):
// what the nodes use of them, run by the host stand-in in Host.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using SlimDX.Direct3D9;

namespace VVVV.PluginInterfaces.V2
{
	[AttributeUsage(AttributeTargets.Class)]
	public class PluginInfoAttribute : Attribute
	{
		public string Name, Category, Author, Tags;
		public bool AutoEvaluate;
	}

	public enum StringType { String, Filename }

	public enum PinVisibility { True, OnlyInspector }

	public abstract class PinAttribute : Attribute
	{
		protected PinAttribute(string name) { Name = name; }
		public string Name { get; private set; }
		public bool IsSingle;
		public int Order;
		public PinVisibility Visibility;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class InputAttribute : PinAttribute
	{
		public InputAttribute(string name) : base(name) { }
		public double DefaultValue, MinValue;
		public bool IsToggle, IsBang;
		public string DefaultEnumEntry, EnumName, FileMask;
		public StringType StringType;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class OutputAttribute : PinAttribute
	{
		public OutputAttribute(string name) : base(name) { }
	}

	public interface IPluginEvaluate
	{
		void Evaluate(int SpreadMax);
	}

	public interface IPluginHost2 { }

	public interface IWindow
	{
		IntPtr Handle { get; }
	}

	public interface IHDEHost
	{
		double RealTime { get; }
		IWindow ActivePatchWindow { get; }
	}

	public interface ISpread<T>
	{
		int SliceCount { get; set; }
		T this[int index] { get; set; }
	}

	public interface IDiffSpread<T> : ISpread<T>
	{
		bool IsChanged { get; }
	}

	public class PinConnectionEventArgs : EventArgs { }

	/// <summary>What the host sees of every pin.</summary>
	public abstract class Pin
	{
		public bool IsChanged { get; internal set; } = true;
		public event EventHandler<PinConnectionEventArgs> Connected, Disconnected;
		public abstract int SliceCount { get; set; }
		public abstract object GetSlice(int index);
		public abstract void SetSlice(int index, object value);

		internal void OnConnected()
		{
			Connected?.Invoke(this, new PinConnectionEventArgs());
		}

		internal void OnDisconnected()
		{
			Disconnected?.Invoke(this, new PinConnectionEventArgs());
		}

		/// <summary>Back to an unconnected pin's state: one slice holding the type's default, marked changed.</summary>
		internal abstract void Unconnect();
	}

	/// <summary>A spread of slices; an index wraps modulo the slice count. Setting a slice to another value marks it changed.</summary>
	public class Pin<T> : Pin, IDiffSpread<T>
	{
		readonly List<T> slices = new List<T> { default(T) };

		public override int SliceCount
		{
			get { return slices.Count; }
			set
			{
				if (value != slices.Count) IsChanged = true;
				if (value < slices.Count) slices.RemoveRange(value, slices.Count - value);
				while (slices.Count < value) slices.Add(default(T));
			}
		}

		public T this[int index]
		{
			get { return slices[wrap(index)]; }
			set
			{
				index = wrap(index);
				if (Equals(slices[index], value)) return;
				slices[index] = value;
				IsChanged = true;
			}
		}

		int wrap(int index)
		{
			return (index % slices.Count + slices.Count) % slices.Count;
		}

		internal override void Unconnect()
		{
			SliceCount = 1;
			this[0] = default(T);
			IsChanged = true;
		}

		public override object GetSlice(int index) { return this[index]; }
		public override void SetSlice(int index, object value) { this[index] = (T)value; }
	}

	public static class SpreadExtensions
	{
		public static void ResizeAndDispose<T>(this ISpread<T> spread, int sliceCount, Func<T> create) where T : IDisposable
		{
			while (spread.SliceCount > sliceCount)
			{
				spread[spread.SliceCount - 1]?.Dispose();
				spread.SliceCount--;
			}
			while (spread.SliceCount < sliceCount)
			{
				spread.SliceCount++;
				spread[spread.SliceCount - 1] = create();
			}
		}
	}

	public class EnumEntry
	{
		public EnumEntry(string enumName, int index, string name)
		{
			EnumName = enumName;
			Index = index;
			Name = name;
		}

		public string EnumName { get; private set; }
		public int Index { get; private set; }
		public string Name { get; private set; }

		public override string ToString() { return Name; }
	}

	public static class EnumManager
	{
		static readonly Dictionary<string, string[]> enums = new Dictionary<string, string[]>();
		static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();

		public static void UpdateEnum(string enumName, string defaultEntry, string[] entries)
		{
			enums[enumName] = entries ?? new string[0];
			defaults[enumName] = defaultEntry;
		}

		public static EnumEntry[] GetEntries(string enumName)
		{
			string[] entries;
			enums.TryGetValue(enumName, out entries);
			return (entries ?? new string[0]).Select((name, i) => new EnumEntry(enumName, i, name)).ToArray();
		}

		internal static EnumEntry GetDefault(string enumName)
		{
			return GetEntries(enumName).FirstOrDefault(e => e.Name == defaults[enumName]);
		}
	}
}

namespace VVVV.PluginInterfaces.V2.EX9
{
	public interface ITextureResource
	{
		/// <summary>The resource's texture on the device: created once, updated when it needs an update.</summary>
		Texture GetTexture(Device device);
	}

	public class TextureResource<TMetadata> : ITextureResource, IDisposable
	{
		readonly Func<TMetadata, Device, Texture> create;
		readonly Action<TMetadata, Texture> update;
		Texture texture;

		internal TextureResource(TMetadata metadata, Func<TMetadata, Device, Texture> create, Action<TMetadata, Texture> update)
		{
			Metadata = metadata;
			this.create = create;
			this.update = update;
		}

		public TMetadata Metadata { get; private set; }
		public bool NeedsUpdate { get; set; } = true;

		/// <summary>
		/// One texture is made on the first device asked and is returned for every device after
		/// that, whereas vvvv's texture resources keep a separate texture for each device.
		/// </summary>
		public Texture GetTexture(Device device)
		{
			if (texture == null) texture = create(Metadata, device);
			if (NeedsUpdate) update(Metadata, texture);
			NeedsUpdate = false;
			return texture;
		}

		/// <summary>
		/// This only drops the reference and never disposes the Texture, whereas vvvv's resource
		/// disposes or destroys each texture it made.
		/// </summary>
		public void Dispose()
		{
			texture = null;
		}
	}

	public static class TextureResource
	{
		public static TextureResource<TMetadata> Create<TMetadata>(TMetadata metadata, Func<TMetadata, Device, Texture> create, Action<TMetadata, Texture> update)
		{
			return new TextureResource<TMetadata>(metadata, create, update);
		}
	}
}
