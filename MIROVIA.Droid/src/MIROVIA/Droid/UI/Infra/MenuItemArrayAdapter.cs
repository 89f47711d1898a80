/*
 * Binds side-menu entries to rows inflated from the menu_item layout, reusing recycled row views
 * when the list passes them in. Each row gets its title, a color (the theme's selected color for
 * bold items, the theme's primary text color otherwise), an icon set either directly as a resource
 * or through Picasso, and an optional separator and highlight bar. Whether a row can be tapped
 * follows the item's IsHeader flag.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Square.Picasso;
using System.Collections.Generic;
using MIROVIA.Core.Common;
using MIROVIA.Core.Infra;

namespace MIROVIA.Droid.UI.Infra;

/// <summary>
/// Side-menu list adapter; headers (items with no icon and no action, such as empty scroll
/// fillers) are shown but cannot be tapped.
/// </summary>
public class MenuItemArrayAdapter : ArrayAdapter<MenuItem>
{
	/// <summary>
	/// Icon tint for non-bold rows. It is resolved from the theme on the first GetView call and
	/// then shared by every adapter instance for the rest of the process.
	/// </summary>
	private static Color? _normalColor;

	public MenuItemArrayAdapter(Context context, IList<MenuItem> objects)
		: base(context, 0, objects)
	{
	}

	/// <summary>
	/// Returning false makes the list ask IsEnabled for each row instead of treating every row as
	/// tappable.
	/// </summary>
	public override bool AreAllItemsEnabled()
	{
		return false;
	}

	public override bool IsEnabled(int position)
	{
		// A null item gives null rather than false, so such a row counts as disabled, the same as
		// a header.
		return GetItem(position)?.IsHeader == false;
	}

	public override View GetView(int position, View convertView, ViewGroup parent)
	{
		MenuItem item = GetItem(position);
		// A new row is inflated only when there is no recycled view. A reused row keeps its old
		// state, so each branch below sets the colors and visibilities again.
		if (convertView == null)
		{
			convertView = LayoutInflater.From(base.Context)?.Inflate(Resource.Layout.menu_item, parent, false);
		}
		TextView textView = convertView?.FindViewById<TextView>(Resource.Id.itemTitleTextField);
		ImageView picture = convertView?.FindViewById<ImageView>(Resource.Id.itemIconImageField);
		textView.Text = item?.DisplayName;

		// Get base color
		int baseColorId = LocalSettingsService.Instance.UI_IsLightThemeSelected ? Resource.Color.textColorPrimaryLight : Resource.Color.textColorPrimaryDark;
		_normalColor ??= new Color(ContextCompat.GetColor(base.Context, baseColorId));

		// Set Colors
		if (item?.IsBoldItem == true)
		{
			// Bold items use the selected theme color for both the text and the icon tint.
			textView.SetTextColor(new Color(ContextCompat.GetColor(base.Context, ThemeHelper.SelectedColor)));
			picture?.SetColorFilter(new Color(ContextCompat.GetColor(base.Context, ThemeHelper.SelectedColor)),
									PorterDuff.Mode.SrcIn);
		}
		else
		{
			picture?.SetColorFilter(_normalColor.Value, PorterDuff.Mode.SrcIn);
			textView.SetTextColor(new Color(ContextCompat.GetColor(base.Context, baseColorId)));
		}

		// Set Icon
		if (item?.Icon == Resource.Drawable.wallpaperOn
			 || item?.Icon == Resource.Drawable.ic_brightness_sample
			 || item?.Icon == 2131165500
			 || item?.Icon == Resource.Drawable.ic_seenicon
			 || item?.Icon == Resource.Drawable.ic_deleteforever
			 || item.Icon <= 0)
		{
			// The icons matched above, and non-positive ids, are set synchronously as resources.
			picture?.SetImageResource(item.Icon);
		}
		else
		{
			// All other icon ids go through Picasso, which loads the resource into the image view.
			Picasso.Get().Load(item.Icon).Into(picture);
		}

		View separator = convertView?.FindViewById<View>(Resource.Id.itemSeparator);
		// The separator and the highlight bar are each shown or collapsed on every call, so
		// recycled rows don't keep a previous item's state.
		separator.Visibility = (item.IsDisplayingSeparatorOnTop ? ViewStates.Visible : ViewStates.Gone);

		View hilight = convertView?.FindViewById<View>(Resource.Id.itemIndicator);
		hilight.Visibility = (item.HilightItem ? ViewStates.Visible : ViewStates.Gone);

		return convertView;
	}
}
