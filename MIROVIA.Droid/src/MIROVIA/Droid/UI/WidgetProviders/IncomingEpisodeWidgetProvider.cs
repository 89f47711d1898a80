/*
 * Builds each placed incoming-episode widget. It binds the widget's stack view to
 * IncomingEpisodeWidgetService, which supplies the rows, and sets a pending-intent template that
 * opens HomeView. Each row's fill-in intent completes that template.
 */
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Net;
using Android.Widget;
using MIROVIA.Droid.UI.Views;

namespace MIROVIA.Droid.UI.WidgetProviders;

[BroadcastReceiver(Label = "@string/Home_Incoming_PanelTitle_Header", Exported = true)]
[IntentFilter(new string[] { AppWidgetManager.ActionAppwidgetUpdate })]
[MetaData("android.appwidget.provider", Resource = "@xml/incomingepisodewidgetprovider")]
public class IncomingEpisodeWidgetProvider : AppWidgetProvider
{
	public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
	{
		foreach (int i in appWidgetIds)
		{
			var defineServiceIntent = new Intent(context, typeof(IncomingEpisodeWidgetService));
			defineServiceIntent.SetPackage(context.PackageName);
			defineServiceIntent.PutExtra(AppWidgetManager.ExtraAppwidgetId, i);
			// Using the intent's own URI as its data makes the intents for different widget ids
			// unequal. Extras alone don't make them differ, so the system keeps a separate adapter
			// binding for each widget.
			defineServiceIntent.SetData(Android.Net.Uri.Parse(defineServiceIntent.ToUri(IntentUriType.AndroidAppScheme)));

			RemoteViews remoteViews = new(context.PackageName, Resource.Layout.incoming_episode_widget);
			remoteViews.SetRemoteAdapter(Resource.Id.stack_view, defineServiceIntent);

			//Pending intent template
			var newIntent = new Intent(context, Java.Lang.Class.FromType(typeof(HomeView)));
			// The template carries no extras; the row fill-in intents add them at click time,
			// which is why the intent is created as mutable.
			var defineIntentToLaunchMainActivity = PendingIntent.GetActivity(context, 0, newIntent, PendingIntentFlags.Mutable);
			remoteViews.SetPendingIntentTemplate(Resource.Id.stack_view, defineIntentToLaunchMainActivity);

			// Applies the stack-view binding and click template to this one widget id.
			appWidgetManager.UpdateAppWidget(i, remoteViews);
		}
	}
}
