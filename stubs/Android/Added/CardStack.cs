// Stands in for the Java side the card-stack binding (Com.Pridalin.Android.Cardstackview) calls through JNI, as plain
// managed code: handles map to managed peers, enum constants are one peer per field, CardStackLayoutManager keeps its
// top position and listener, and a finger's swipe of the top card moves it on and tells the listener (as the Java
// library does: the top position has already moved past the swiped card when onCardSwiped comes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.OS;
using Android.Views;
using Java.Interop;

namespace Android.Runtime
{
    /// <summary>What a managed stand-in of a Java class answers to a JNI method call (name, arguments as raw values).</summary>
    internal interface IStandInJavaObject
    {
        long Invoke(string name, long[] args);
    }

    /// <summary>The stand-in's Java heap: handle to managed peer (weak, unless Java holds it) and to its Java-side object.</summary>
    internal static class StandInJava
    {
        sealed class Entry
        {
            public WeakReference<object> Peer;
            public object Strong;
            public object JavaSide;
        }

        static readonly object Gate = new object();
        static readonly Dictionary<long, Entry> Entries = new Dictionary<long, Entry>();
        static readonly Dictionary<string, IntPtr> Statics = new Dictionary<string, IntPtr>();
        static readonly Dictionary<string, Type> TypeMap = new Dictionary<string, Type>();
        static long _next = 0x10000;
        static int _pruneAt = 8192;

        internal static IntPtr Register(object peer, object javaSide, bool strong = false)
        {
            lock (Gate)
            {
                var handle = (_next += 8);
                Entries[handle] = new Entry
                {
                    Peer = peer == null ? null : new WeakReference<object>(peer),
                    Strong = strong ? peer : null,
                    JavaSide = javaSide,
                };
                if (Entries.Count > _pruneAt)
                {
                    foreach (var dead in Entries.Where(e => e.Value.Strong == null && e.Value.JavaSide == null && (e.Value.Peer == null || !e.Value.Peer.TryGetTarget(out _))).Select(e => e.Key).ToList())
                        Entries.Remove(dead);
                    _pruneAt = System.Math.Max(8192, Entries.Count * 2);
                }
                return (IntPtr)handle;
            }
        }

        /// <summary>A managed peer now stands for the Java object of that handle.</summary>
        internal static void Wrap(IntPtr handle, object peer)
        {
            if (handle == IntPtr.Zero)
                return;
            lock (Gate)
            {
                if (!Entries.TryGetValue((long)handle, out var entry))
                    Entries[(long)handle] = entry = new Entry();
                if (entry.Peer == null || !entry.Peer.TryGetTarget(out var old) || old == null)
                    entry.Peer = new WeakReference<object>(peer);
            }
        }

        internal static object PeerOf(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return null;
            lock (Gate)
            {
                if (!Entries.TryGetValue((long)handle, out var entry))
                    return null;
                if (entry.Strong != null)
                    return entry.Strong;
                return entry.Peer != null && entry.Peer.TryGetTarget(out var peer) ? peer : null;
            }
        }

        /// <summary>Java keeps a reference to that object (a global ref): its peer stays alive.</summary>
        internal static void Pin(IntPtr handle)
        {
            var peer = PeerOf(handle);
            lock (Gate)
            {
                if (peer != null && Entries.TryGetValue((long)handle, out var entry))
                    entry.Strong = peer;
            }
        }

        internal static object JavaSideOf(IntPtr handle)
        {
            lock (Gate)
                return handle != IntPtr.Zero && Entries.TryGetValue((long)handle, out var entry) ? entry.JavaSide : null;
        }

        /// <summary>A new instance of a Java class: the classes stood in for here get their managed Java side.</summary>
        internal static IntPtr Create(string jniTypeName, long[] args)
        {
            object javaSide = jniTypeName switch
            {
                "com/pridalin/android/cardstackview/CardStackLayoutManager" => new Com.Pridalin.Android.Cardstackview.StandIn.CardStackLayoutManagerJava(args),
                _ => new PropertyBag(),
            };
            return Register(null, javaSide);
        }

        internal static void Attach(IJavaPeerable self)
        {
        }

        internal static unsafe long Invoke(IJavaPeerable self, string encodedMember, JniArgumentValue* parameters)
        {
            var dot = encodedMember.IndexOf('.');
            var name = dot < 0 ? encodedMember : encodedMember.Substring(0, dot);
            var signature = dot < 0 ? "()V" : encodedMember.Substring(dot + 1);
            var handle = (self as Java.Lang.Object)?.Handle ?? IntPtr.Zero;
            return JavaSideOf(handle) is IStandInJavaObject java ? java.Invoke(name, Args(signature, parameters)) : 0;
        }

        /// <summary>The raw arguments, as many as the JNI signature has parameters.</summary>
        internal static unsafe long[] Args(string signature, JniArgumentValue* parameters)
        {
            int count = 0;
            for (int i = signature.IndexOf('(') + 1; i > 0 && i < signature.Length && signature[i] != ')'; i++)
            {
                while (signature[i] == '[')
                    i++;
                if (signature[i] == 'L')
                    i = signature.IndexOf(';', i);
                count++;
            }
            var args = new long[count];
            for (int i = 0; parameters != null && i < count; i++)
                args[i] = parameters[i].StandInRaw;
            return args;
        }

        /// <summary>A static field of a bound Java enum: one peer per constant, made through the binding's wrapping constructor.</summary>
        internal static IntPtr StaticField(string jniTypeName, Type managedType, string encodedMember)
        {
            var dot = encodedMember.IndexOf('.');
            var field = dot < 0 ? encodedMember : encodedMember.Substring(0, dot);
            var fieldType = dot < 0 ? "" : encodedMember.Substring(dot + 1);
            if (fieldType != "L" + jniTypeName + ";" || managedType == null || !typeof(Java.Lang.Enum).IsAssignableFrom(managedType))
                return IntPtr.Zero;
            var key = jniTypeName + "." + field;
            lock (Gate)
            {
                if (Statics.TryGetValue(key, out var known))
                    return known;
            }
            var handle = Register(null, null);
            var ctor = managedType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
            if (ctor == null)
                return IntPtr.Zero;
            var constant = ctor.Invoke(new object[] { handle, JniHandleOwnership.DoNotTransfer });
            typeof(Java.Lang.Enum).GetField("_name", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(constant, field);
            lock (Gate)
            {
                Entries[(long)handle].Strong = constant;
                Statics[key] = handle;
            }
            return handle;
        }

        /// <summary>The Java side reads a static field of a bound class (e.g. Direction.Left), as Java code would.</summary>
        internal static IntPtr StaticField(string jniTypeName, string field)
        {
            Type type;
            lock (Gate)
            {
                if (Statics.TryGetValue(jniTypeName + "." + field, out var known))
                    return known;
                if (!TypeMap.TryGetValue(jniTypeName, out type))
                {
                    type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                        .FirstOrDefault(t => !t.IsInterface && t.GetCustomAttribute<RegisterAttribute>(false)?.Name == jniTypeName);
                    TypeMap[jniTypeName] = type;
                }
            }
            return StaticField(jniTypeName, type, field + ".L" + jniTypeName + ";");
        }

        /// <summary>Java calls a method of an object whose peer is managed: the peer's member registered under that Java name runs.</summary>
        internal static void CallJava(IntPtr target, string javaName, params object[] args)
        {
            var peer = PeerOf(target);
            if (peer == null)
                return;
            var method = peer.GetType().GetInterfaces().Concat(new[] { peer.GetType() })
                .SelectMany(t => t.GetMethods(BindingFlags.Instance | BindingFlags.Public))
                .FirstOrDefault(m => m.GetCustomAttribute<RegisterAttribute>(false)?.Name == javaName && m.GetParameters().Length == args.Length);
            method?.Invoke(peer, args);
        }

        /// <summary>A Java object of a class not stood in for in detail: setX stores its argument, getX gives it back.</summary>
        sealed class PropertyBag : IStandInJavaObject
        {
            readonly Dictionary<string, long> _values = new Dictionary<string, long>();

            public long Invoke(string name, long[] args)
            {
                if (name.StartsWith("set") && args.Length == 1)
                {
                    _values[name.Substring(3)] = args[0];
                    return 0;
                }
                var key = name.StartsWith("get") ? name.Substring(3) : name.StartsWith("is") ? name.Substring(2) : name;
                return _values.TryGetValue(key, out var value) ? value : 0;
            }
        }
    }
}

namespace Com.Pridalin.Android.Cardstackview.StandIn
{
    using global::Android.Runtime;
    using AndroidX.RecyclerView.Widget;

    /// <summary>
    /// The Java side of com.pridalin.android.cardstackview.CardStackLayoutManager: the top position, the listener, the
    /// swipe directions and the visible count. The cards from the top position on (visible count of them) are shown.
    /// </summary>
    internal sealed class CardStackLayoutManagerJava : IStandInJavaObject
    {
        const string DirectionClass = "com/pridalin/android/cardstackview/Direction";
        readonly Dictionary<string, long> _others = new Dictionary<string, long>();
        IntPtr _listener;
        int _top;
        int _visibleCount = 3;
        List<IntPtr> _directions;
        RecyclerView _recyclerView;
        RecyclerView.Adapter _adapter;
        int _itemCount;
        int _swipedAwaitingRemoval;

        public CardStackLayoutManagerJava(long[] args)
        {
            if (args.Length > 1)
            {
                _listener = (IntPtr)args[1];
                StandInJava.Pin(_listener);
            }
        }

        public int TopPosition => _top;

        public long Invoke(string name, long[] args)
        {
            switch (name)
            {
                case "getTopPosition":
                    return _top;
                case "setTopPosition":
                    _top = (int)args[0];
                    _recyclerView?.StandInRequestLayout();
                    return 0;
                case "getCardStackListener":
                    return (long)_listener;
                case "setVisibleCount":
                    _visibleCount = System.Math.Max(1, (int)args[0]);
                    return 0;
                case "setDirections":
                    _directions = (StandInJava.PeerOf((IntPtr)args[0]) as IEnumerable)?.OfType<Java.Lang.Object>().Select(d => d.Handle).ToList();
                    return 0;
                case "getTopView":
                    return (long)(TopHolder()?.ItemView?.Handle ?? IntPtr.Zero);
                default:
                    if (name.StartsWith("set") && args.Length == 1)
                    {
                        _others[name.Substring(3)] = args[0];
                        return 0;
                    }
                    return _others.TryGetValue(name.StartsWith("get") ? name.Substring(3) : name, out var value) ? value : 0;
            }
        }

        RecyclerView.ViewHolder TopHolder() => _recyclerView?.FindViewHolderForAdapterPosition(_top);

        /// <summary>After each layout pass of the list: a new adapter starts at the first card; cards removed after a swipe were the swiped ones (before the top).</summary>
        internal void AfterLayout(RecyclerView recyclerView, RecyclerView.Adapter adapter, int itemCount, IEnumerable<RecyclerView.ViewHolder> holders)
        {
            _recyclerView = recyclerView;
            if (adapter != _adapter)
            {
                _adapter = adapter;
                _top = 0;
                _swipedAwaitingRemoval = 0;
            }
            else if (itemCount < _itemCount && _swipedAwaitingRemoval > 0)
            {
                var removed = System.Math.Min(_itemCount - itemCount, _swipedAwaitingRemoval);
                _swipedAwaitingRemoval -= removed;
                _top = System.Math.Max(0, _top - removed);
            }
            _itemCount = itemCount;
            if (_top > itemCount)
                _top = itemCount;
            foreach (var holder in holders)
            {
                var position = holder.AdapterPosition;
                holder.ItemView.Visibility = position >= _top && position < _top + _visibleCount ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        /// <summary>
        /// A finger swipes the top card off the stack (direction Top, Left, Right or Bottom): false when there is no card
        /// or the stack takes no swipe that way. As in the library, the top position moves on first, then the listener
        /// hears onCardDisappeared, onCardSwiped and onCardAppeared from the main-thread queue.
        /// </summary>
        internal bool Swipe(string directionName)
        {
            var direction = StandInJava.StaticField(DirectionClass, directionName);
            if (_recyclerView == null || direction == IntPtr.Zero || (_directions != null && !_directions.Contains(direction)))
                return false;
            if (_top >= _recyclerView.StandInItemCount)
                return false;
            var swiped = TopHolder()?.ItemView;
            var swipedPosition = _top;
            _top++;
            _swipedAwaitingRemoval++;
            var listener = _listener;
            MainThread.Post(() =>
            {
                StandInJava.CallJava(listener, "onCardDisappeared", swiped, swipedPosition);
                StandInJava.CallJava(listener, "onCardSwiped", StandInJava.PeerOf(direction));
            });
            _recyclerView.StandInRequestLayout();
            MainThread.Post(() =>
            {
                if (TopHolder()?.ItemView is View top)
                    StandInJava.CallJava(listener, "onCardAppeared", top, _top);
            });
            return true;
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    using global::Android.Runtime;
    using Com.Pridalin.Android.Cardstackview.StandIn;

    public partial class RecyclerView
    {
        CardStackLayoutManagerJava StandInCardStack => _layoutManager == null ? null : StandInJava.JavaSideOf(_layoutManager.Handle) as CardStackLayoutManagerJava;

        void StandInAfterLayout() => StandInCardStack?.AfterLayout(this, _adapter, StandInItemCount, _holders);

        /// <summary>Stand-in only: a finger swipes the top card of a card stack up, down, left or right; false when this list is no card stack.</summary>
        public bool StandInSwipeCard(string direction)
        {
            var stack = StandInCardStack;
            var name = direction switch { "up" => "Top", "down" => "Bottom", "left" => "Left", "right" => "Right", _ => null };
            if (stack == null || name == null)
                return false;
            if (!stack.Swipe(name))
                throw new ArgumentException("no card to swipe " + direction);
            return true;
        }
    }
}
