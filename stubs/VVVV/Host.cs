// Stand-in for vvvv, the host program (it can't be had here). It does vvvv's part for plug-in nodes:
// creates a node, fills its pins and imports, connects an output to an input and disconnects it, runs frames and renders
// texture resources on a stand-in device.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using SlimDX.Direct3D9;
using VVVV.Core.Logging;
using VVVV.PluginInterfaces.V2;
using VVVV.PluginInterfaces.V2.EX9;

namespace VVVV.Hosting
{
	public class Host : IPluginHost2, IHDEHost, IWindow
	{
		class Node
		{
			internal object plugin;
			internal readonly Dictionary<string, Pin> inputs = new Dictionary<string, Pin>(), outputs = new Dictionary<string, Pin>();
			internal readonly List<Pin> bangs = new List<Pin>();
		}

		class ConsoleLogger : ILogger
		{
			public void Log(LogType type, string message) { Console.WriteLine(type + ": " + message); }
		}

		readonly List<Node> nodes = new List<Node>();
		readonly List<Tuple<Pin, Pin>> links = new List<Tuple<Pin, Pin>>();
		readonly Stopwatch clock = Stopwatch.StartNew();
		readonly ILogger logger = new ConsoleLogger();

		public double RealTime { get { return clock.Elapsed.TotalSeconds; } }
		public IWindow ActivePatchWindow { get { return this; } }
		/// <summary>
		/// Always zero here, whereas a vvvv patch window gives a real window handle.
		/// </summary>
		public IntPtr Handle { get { return IntPtr.Zero; } }
		public Device Device { get; } = new Device();

		object import(Type type)
		{
			return type == typeof(ILogger) ? logger : (object)this;
		}

		/// <summary>Creates a node (through its importing constructor where it has one), fills its pins and imports.</summary>
		public T Create<T>()
		{
			ConstructorInfo constructor = typeof(T).GetConstructors().FirstOrDefault(c => c.IsDefined(typeof(ImportingConstructorAttribute)));
			T plugin = constructor == null ? Activator.CreateInstance<T>() : (T)constructor.Invoke(constructor.GetParameters().Select(p => import(p.ParameterType)).ToArray());
			Node node = new Node { plugin = plugin };
			List<Tuple<Pin, string>> enumPins = new List<Tuple<Pin, string>>();
			foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (field.IsDefined(typeof(ImportAttribute))) field.SetValue(plugin, import(field.FieldType));
				PinAttribute attribute = field.GetCustomAttribute<PinAttribute>();
				if (attribute == null) continue;
				Type type = field.FieldType.GetGenericArguments()[0];
				Pin pin = (Pin)Activator.CreateInstance(typeof(Pin<>).MakeGenericType(type));
				InputAttribute input = attribute as InputAttribute;
				if (input == null) node.outputs[attribute.Name.Trim()] = pin;
				else
				{
					node.inputs[attribute.Name.Trim()] = pin;
					if (input.IsBang) node.bangs.Add(pin);
					if (input.EnumName != null) enumPins.Add(Tuple.Create(pin, input.EnumName));
					if (type == typeof(string)) pin.SetSlice(0, "");
					else if (type.IsEnum && input.DefaultEnumEntry != null) pin.SetSlice(0, Enum.Parse(type, input.DefaultEnumEntry));
					else if (type.IsPrimitive) pin.SetSlice(0, Convert.ChangeType(input.DefaultValue, type));
				}
				field.SetValue(plugin, pin);
			}
			(plugin as IPartImportsSatisfiedNotification)?.OnImportsSatisfied();
			foreach (Tuple<Pin, string> enumPin in enumPins)
			{
				EnumEntry entry = EnumManager.GetDefault(enumPin.Item2);
				enumPin.Item1.SliceCount = entry == null ? 0 : 1;
				if (entry != null) enumPin.Item1.SetSlice(0, entry);
			}
			nodes.Add(node);
			return plugin;
		}

		Node find(object plugin)
		{
			return nodes.First(n => n.plugin == plugin);
		}

		public Pin<T> Input<T>(object plugin, string name) { return (Pin<T>)find(plugin).inputs[name]; }
		public Pin<T> Output<T>(object plugin, string name) { return (Pin<T>)find(plugin).outputs[name]; }
		public IEnumerable<KeyValuePair<string, Pin>> Outputs(object plugin) { return find(plugin).outputs; }

		public void Connect(object from, string output, object to, string input)
		{
			Pin source = find(from).outputs[output];
			links.Add(Tuple.Create(source, find(to).inputs[input]));
			source.OnConnected();
		}

		public void Disconnect(object from, string output, object to, string input)
		{
			Pin source = find(from).outputs[output], target = find(to).inputs[input];
			links.RemoveAll(l => l.Item1 == source && l.Item2 == target);
			target.Unconnect();
			source.OnDisconnected();
		}

		/// <summary>
		/// One frame: each node in the order created takes its connected outputs' slices and is evaluated;
		/// then texture resources are rendered and bangs fall back to false.
		/// </summary>
		public void Frame()
		{
			// Nodes run in the order they were created, whereas vvvv runs a node's upstream nodes
			// first. So here a node created before its source copies that source's slices from the
			// previous frame. Every node is also evaluated each frame, whether or not AutoEvaluate
			// is set, whereas vvvv evaluates a node only when something downstream needs it or
			// AutoEvaluate is set.
			foreach (Node node in nodes)
			{
				foreach (Tuple<Pin, Pin> link in links.Where(l => node.inputs.ContainsValue(l.Item2)))
				{
					link.Item2.SliceCount = link.Item1.SliceCount;
					for (int i = 0; i < link.Item1.SliceCount; i++) link.Item2.SetSlice(i, link.Item1.GetSlice(i));
				}
				(node.plugin as IPluginEvaluate)?.Evaluate(node.inputs.Values.Select(p => p.SliceCount).DefaultIfEmpty(0).Max());
				foreach (Pin pin in node.inputs.Values) pin.IsChanged = false;
			}
			foreach (Pin pin in nodes.SelectMany(n => n.outputs.Values))
				for (int i = 0; i < pin.SliceCount; i++) (pin.GetSlice(i) as ITextureResource)?.GetTexture(Device);
			foreach (Pin bang in nodes.SelectMany(n => n.bangs)) bang.SetSlice(0, false);
		}
	}
}
