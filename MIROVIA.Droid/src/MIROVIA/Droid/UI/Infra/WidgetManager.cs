/*
 * Marks the data of every placed instance of the three home-screen widget kinds as changed. For
 * list and stack widgets, the platform then calls their factory's OnDataSetChanged. The
 * incoming-episode widget can be left out through the flag.
 */
using Android.Appwidget;
using Android.Content;
using Java.Lang;
using MIROVIA.Droid.UI.WidgetProviders;

namespace MIROVIA.Droid.UI.Infra;

internal static class WidgetManager
{
	/// <summary>
	/// Passing true skips only the incoming-episode widgets; the counter and next-episode widgets
	/// are notified on every call.
	/// </summary>
	internal static void UpdateWidgets(Context ctx, bool doNotUpdateIncomingEp = false)
	{
		bool doUpdateIncomingEp = !doNotUpdateIncomingEp;

		AppWidgetManager widgetManager = AppWidgetManager.GetInstance(ctx);

		// LauncherWithCounterWidget
		int[] idsLauncherWithCounter = widgetManager.GetAppWidgetIds(new ComponentName(ctx, Class.FromType(typeof(LauncherWithCounterWidgetProvider))));
		widgetManager.NotifyAppWidgetViewDataChanged(idsLauncherWithCounter, Resource.Id.anchorCounter);

		// NextEpisodeWidget
		int[] idsNextEpisodeWidget = widgetManager.GetAppWidgetIds(new ComponentName(ctx, Class.FromType(typeof(NextEpisodeWidgetProvider))));
		widgetManager.NotifyAppWidgetViewDataChanged(idsNextEpisodeWidget, Resource.Id.appWidgetList);

		// IncomingEpisodeWidget
		if (doUpdateIncomingEp)
		{
			int[] idsIncomingEpisodeWidget = widgetManager.GetAppWidgetIds(new ComponentName(ctx, Class.FromType(typeof(IncomingEpisodeWidgetProvider))));
			widgetManager.NotifyAppWidgetViewDataChanged(idsIncomingEpisodeWidget, Resource.Id.stack_view);
		}
	}
}
