// Stand-in for AndroidX Fragment and ViewPager: fragments follow their activity's lifecycle; transactions and pagers create them and add their views.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Fragment.App;
using Java.Lang;

namespace AndroidX.Fragment.App
{
    [Register("androidx/fragment/app/Fragment", DoNotGenerateAcw = true)]
    public partial class Fragment : Java.Lang.Object
    {
        public Fragment()
        {
        }

        public FragmentActivity Activity { get; internal set; }

        public virtual Context Context => Activity;

        public Resources Resources => (Context ?? throw new InvalidOperationException("Fragment " + GetType().Name + " not attached to a context.")).Resources;

        public virtual View View { get; internal set; }

        public virtual bool UserVisibleHint { get; set; } = true;

        internal ViewGroup StandInContainer { get; set; }

        internal int StandInContainerId { get; set; }

        /// <summary>0 detached, 1 created, 2 view created, 3 started, 4 resumed.</summary>
        internal int StandInStage { get; set; }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }

    [Register("androidx/fragment/app/FragmentActivity", DoNotGenerateAcw = true)]
    public partial class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        FragmentManager _fragments;

        public FragmentActivity()
        {
        }

        public virtual FragmentManager SupportFragmentManager => _fragments ??= new ActivityFragmentManager(this);

        internal override void StandInDispatchFragments(ActivityState state)
        {
            _fragments?.StandInMoveAll(state);
        }
    }

    /// <summary>Moves its fragments to the state of the host activity (created, started, resumed...).</summary>
    public abstract partial class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity _host;
        readonly List<Fragment> _fragments = new List<Fragment>();

        internal FragmentManager(FragmentActivity host)
        {
            _host = host;
        }

        public virtual IList<Fragment> Fragments => _fragments.ToList();

        public virtual FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        /// <summary>A &lt;fragment&gt; element of a layout: added at once to the inflating activity.</summary>
        internal static void StandInAddStatic(Context context, Fragment fragment, ViewGroup container)
        {
            if (context is FragmentActivity activity)
            {
                activity.SupportFragmentManager.StandInAdd(fragment, container);
                return;
            }
            var view = fragment.OnCreateView(LayoutInflater.From(context), container, null);
            if (view != null)
            {
                fragment.View = view;
                container.AddView(view);
                fragment.OnViewCreated(view, null);
            }
        }

        internal FragmentActivity StandInHost => _host;

        internal void StandInAdd(Fragment fragment, ViewGroup container)
        {
            if (_fragments.Contains(fragment))
            {
                return;
            }
            _fragments.Add(fragment);
            fragment.StandInContainer = container;
            fragment.StandInContainerId = container?.Id ?? 0;
            MoveTo(fragment, StageOf(_host.StandInState));
        }

        internal void StandInRemove(Fragment fragment)
        {
            if (_fragments.Remove(fragment))
            {
                MoveTo(fragment, 0);
            }
        }

        internal IReadOnlyList<Fragment> StandInFragmentsIn(int containerId)
        {
            return _fragments.Where(f => f.StandInContainerId == containerId).ToList();
        }

        internal void StandInMoveAll(ActivityState state)
        {
            int stage = StageOf(state);
            if (state == ActivityState.Stopped)
            {
                foreach (var fragment in _fragments.ToList())
                {
                    // The bundle is thrown away, and every OnCreate, OnCreateView and
                    // OnViewCreated call in this stub gets null, so saved state never comes back
                    // here, unlike AndroidX, which passes it to a recreated fragment.
                    fragment.OnSaveInstanceState(new Bundle());
                }
            }
            foreach (var fragment in _fragments.ToList())
            {
                MoveTo(fragment, stage);
            }
        }

        static int StageOf(ActivityState state)
        {
            switch (state)
            {
                case ActivityState.Created:
                case ActivityState.Stopped:
                    return 2;
                case ActivityState.Started:
                case ActivityState.Paused:
                    return 3;
                case ActivityState.Resumed:
                    return 4;
                default:
                    return 0;
            }
        }

        void MoveTo(Fragment fragment, int stage)
        {
            while (fragment.StandInStage < stage)
            {
                switch (fragment.StandInStage)
                {
                    case 0:
                        fragment.Activity = _host;
                        fragment.StandInStage = 1;
                        fragment.OnCreate(null);
                        break;
                    case 1:
                        var container = fragment.StandInContainer;
                        var view = fragment.OnCreateView(LayoutInflater.From(_host), container, null);
                        fragment.StandInStage = 2;
                        if (view != null)
                        {
                            fragment.View = view;
                            if (container != null && view.Parent == null)
                            {
                                container.AddView(view);
                            }
                            fragment.OnViewCreated(view, null);
                        }
                        break;
                    case 2:
                        fragment.StandInStage = 3;
                        fragment.OnStart();
                        break;
                    case 3:
                        fragment.StandInStage = 4;
                        fragment.OnResume();
                        break;
                }
            }
            while (fragment.StandInStage > stage)
            {
                switch (fragment.StandInStage)
                {
                    case 4:
                        fragment.StandInStage = 3;
                        fragment.OnPause();
                        break;
                    case 3:
                        fragment.StandInStage = 2;
                        fragment.OnStop();
                        break;
                    case 2:
                        fragment.StandInStage = 1;
                        fragment.OnDestroyView();
                        if (fragment.View?.Parent is ViewGroup parent)
                        {
                            parent.RemoveView(fragment.View);
                        }
                        fragment.View = null;
                        break;
                    case 1:
                        fragment.StandInStage = 0;
                        fragment.OnDestroy();
                        fragment.Activity = null;
                        break;
                }
            }
        }
    }

    sealed class ActivityFragmentManager : FragmentManager
    {
        public ActivityFragmentManager(FragmentActivity host)
            : base(host)
        {
        }
    }

    /// <summary>Commit runs the operations from the main-thread queue; CommitNow runs them at once.</summary>
    public partial class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _manager;
        readonly List<Action> _operations = new List<Action>();

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        public virtual FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            _operations.Add(() => _manager.StandInAdd(fragment, Container(containerViewId)));
            return this;
        }

        public virtual FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            _operations.Add(() =>
            {
                foreach (var old in _manager.StandInFragmentsIn(containerViewId))
                {
                    _manager.StandInRemove(old);
                }
                _manager.StandInAdd(fragment, Container(containerViewId));
            });
            return this;
        }

        public virtual FragmentTransaction Remove(Fragment fragment)
        {
            _operations.Add(() => _manager.StandInRemove(fragment));
            return this;
        }

        public virtual int Commit()
        {
            MainThread.Post(CommitNow);
            // This stub always returns 0, while AndroidX returns the back stack entry id, or a
            // negative number when addToBackStack was not called.
            return 0;
        }

        public virtual void CommitNow()
        {
            foreach (var operation in _operations)
            {
                operation();
            }
            // Because the list is cleared, a second Commit or CommitNow quietly does nothing here,
            // whereas AndroidX throws IllegalStateException when a transaction is committed twice.
            _operations.Clear();
        }

        ViewGroup Container(int containerViewId)
        {
            return _manager.StandInHost.FindViewById(containerViewId) as ViewGroup
                ?? throw new InvalidOperationException("No view found for id 0x" + containerViewId.ToString("x8") + " (" + ResourceRegistry.GetName(containerViewId) + ") for fragment");
        }
    }

    /// <summary>The pages of a fragment pager: made in InstantiateItem, added to the fragment manager in FinishUpdate.</summary>
    sealed class PagerFragments
    {
        readonly FragmentManager _manager;
        readonly List<Fragment> _pending = new List<Fragment>();
        Fragment _primary;

        public PagerFragments(FragmentManager manager)
        {
            _manager = manager;
        }

        public Fragment Instantiate(Fragment fragment)
        {
            if (fragment != _primary)
            {
                fragment.UserVisibleHint = false;
            }
            _pending.Add(fragment);
            return fragment;
        }

        public void Destroy(Fragment fragment)
        {
            _pending.Remove(fragment);
            _manager?.StandInRemove(fragment);
        }

        public void SetPrimary(Fragment fragment)
        {
            if (fragment == _primary)
            {
                return;
            }
            if (_primary != null)
            {
                _primary.UserVisibleHint = false;
            }
            if (fragment != null)
            {
                fragment.UserVisibleHint = true;
            }
            _primary = fragment;
        }

        public void Finish(ViewGroup container)
        {
            foreach (var fragment in _pending.ToList())
            {
                _manager?.StandInAdd(fragment, container);
            }
            _pending.Clear();
        }
    }

    public abstract partial class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        readonly PagerFragments _pages;

        public FragmentPagerAdapter(FragmentManager fm)
        {
            _pages = new PagerFragments(fm);
        }

        protected FragmentPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            _pages = new PagerFragments(null);
        }

        public abstract Fragment GetItem(int position);

        /// <summary>
        /// This stub calls GetItem for every instantiation, while AndroidX FragmentPagerAdapter
        /// first looks for a fragment it added earlier for that item id and calls getItem only if
        /// none is found.
        /// </summary>
        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position) => _pages.Instantiate(GetItem(position));

        /// <summary>
        /// The fragment is removed and taken through OnDestroy, while AndroidX FragmentPagerAdapter
        /// only detaches it, which destroys its view but keeps the instance in the manager for
        /// reuse.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => _pages.Destroy((Fragment)@object);

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) => _pages.SetPrimary((Fragment)@object);

        public override void FinishUpdate(ViewGroup container) => _pages.Finish(container);

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => view != null && ((Fragment)@object)?.View == view;
    }

    public abstract partial class FragmentStatePagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        readonly PagerFragments _pages;

        public FragmentStatePagerAdapter(FragmentManager fm)
        {
            _pages = new PagerFragments(fm);
        }

        protected FragmentStatePagerAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            _pages = new PagerFragments(null);
        }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position) => _pages.Instantiate(GetItem(position));

        /// <summary>
        /// No state is kept for the removed fragment here, unlike AndroidX
        /// FragmentStatePagerAdapter, which saves the fragment's state and restores it when the
        /// page comes back.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => _pages.Destroy((Fragment)@object);

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) => _pages.SetPrimary((Fragment)@object);

        public override void FinishUpdate(ViewGroup container) => _pages.Finish(container);

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => view != null && ((Fragment)@object)?.View == view;
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        readonly List<Action> _observers = new List<Action>();

        protected PagerAdapter()
        {
        }

        protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public abstract int Count { get; }

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            throw new NotSupportedException("Required method instantiateItem was not overridden");
        }

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            throw new NotSupportedException("Required method destroyItem was not overridden");
        }

        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual void FinishUpdate(ViewGroup container)
        {
        }

        public virtual int GetItemPosition(Java.Lang.Object @object)
        {
            return PositionUnchanged;
        }

        public virtual ICharSequence GetPageTitleFormatted(int position)
        {
            return null;
        }

        public virtual void RestoreState(IParcelable state, ClassLoader loader)
        {
        }

        public virtual void NotifyDataSetChanged()
        {
            foreach (var observer in _observers.ToArray())
            {
                observer();
            }
        }

        internal void StandInObserve(Action observer)
        {
            _observers.Add(observer);
        }
    }

    /// <summary>
    /// Instantiates the current page and its neighbours (first time from the main-thread queue, as
    /// after a phone's first layout) and makes the current one the adapter's primary item.
    /// </summary>
    [Register("androidx/viewpager/widget/ViewPager", DoNotGenerateAcw = true)]
    public partial class ViewPager : ViewGroup
    {
        readonly Dictionary<int, Java.Lang.Object> _items = new Dictionary<int, Java.Lang.Object>();
        PagerAdapter _adapter;
        int _current;
        bool _laidOut;
        bool _posted;

        public ViewPager(Context context)
            : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    foreach (var item in _items.ToList())
                    {
                        _adapter.DestroyItem(this, item.Key, item.Value);
                    }
                    _adapter.FinishUpdate(this);
                }
                _items.Clear();
                _adapter = value;
                _current = 0;
                value?.StandInObserve(DataSetChanged);
                RequestPopulate();
            }
        }

        public virtual int CurrentItem
        {
            get => _current;
            set => SetCurrentItem(value, true);
        }

        /// <summary>Stand-in only: the view of the current page, or null.</summary>
        public View StandInCurrentPageView
        {
            get
            {
                if (_adapter == null || !_items.TryGetValue(_current, out var item))
                {
                    return null;
                }
                for (int i = 0; i < ChildCount; i++)
                {
                    if (_adapter.IsViewFromObject(GetChildAt(i), item))
                    {
                        return GetChildAt(i);
                    }
                }
                return null;
            }
        }

        public virtual void SetCurrentItem(int item, bool smoothScroll)
        {
            int count = _adapter?.Count ?? 0;
            // smoothScroll is ignored and the page switches at once, where ViewPager animates the
            // scroll.
            _current = count == 0 ? 0 : System.Math.Max(0, System.Math.Min(count - 1, item));
            RequestPopulate();
        }

        public virtual bool ExecuteKeyEvent(KeyEvent e)
        {
            // This stub always returns false, while ViewPager handles the arrow and tab keys to
            // change page.
            return false;
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Neither touch override handles anything here, so the pager never pages by swiping as
            // ViewPager does, and only CurrentItem and SetCurrentItem move it.
            return false;
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            return false;
        }

        void RequestPopulate()
        {
            if (_laidOut)
            {
                Populate();
                return;
            }
            if (_posted)
            {
                return;
            }
            _posted = true;
            MainThread.Post(() =>
            {
                _posted = false;
                _laidOut = true;
                Populate();
            });
        }

        void DataSetChanged()
        {
            if (_adapter == null)
            {
                return;
            }
            foreach (var item in _items.ToList())
            {
                // Only PositionNone is acted on, so an item given any other new position stays
                // under its old key, whereas ViewPager moves it to the returned position.
                if (_adapter.GetItemPosition(item.Value) == PagerAdapter.PositionNone)
                {
                    _items.Remove(item.Key);
                    _adapter.DestroyItem(this, item.Key, item.Value);
                }
            }
            RequestPopulate();
        }

        void Populate()
        {
            if (_adapter == null)
            {
                return;
            }
            int count = _adapter.Count;
            if (count == 0)
            {
                _adapter.FinishUpdate(this);
                return;
            }
            _current = System.Math.Max(0, System.Math.Min(count - 1, _current));
            // Pages outside the current one and its two neighbours are never destroyed in this
            // stub, so they pile up as the current item moves, while ViewPager destroys pages
            // beyond its offscreen limit.
            for (int position = _current - 1; position <= _current + 1; position++)
            {
                if (position >= 0 && position < count && !_items.ContainsKey(position))
                {
                    _items[position] = _adapter.InstantiateItem(this, position);
                }
            }
            _adapter.SetPrimaryItem(this, _current, _items[_current]);
            _adapter.FinishUpdate(this);
        }
    }
}
