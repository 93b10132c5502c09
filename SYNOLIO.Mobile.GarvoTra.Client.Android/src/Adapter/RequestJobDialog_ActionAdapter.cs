/*
 * Lists request-job actions by description for a dialog, with ActionId as each item's id.
 * GetItemPosition turns an action id back into a list index, returning -1 when no action has that
 * id. The action list is held by reference, not copied.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter
{
    using View = global::Android.Views.View;
    public class RequestJobDialog_ActionAdapter : BaseAdapter<ActionEntity>
    {
        private readonly List<ActionEntity> actions;
        protected Context context;

        public RequestJobDialog_ActionAdapter(Context context, List<ActionEntity> actions)
        {
            this.context = context;
            this.actions = actions;
        }

        public override int Count
        {
            get { return actions.Count; }
        }

        public override ActionEntity this[int position]
        {
            get { return actions[position]; }
        }

        public override long GetItemId(int position)
        {
            // Ids stay with an action whatever its position in the list.
            return actions[position].ActionId;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.RequestJobDialog_ActionItem, parent, false);
            }

            //Bind Action's data
            var action = actions[position];
            convertView.FindViewById<TextView>(Resource.Id.ActionName).Text = action.Description;

            return convertView;
        }

        public int GetItemPosition(int actionId)
        {
            // Linear search for the first match. For actions with ids [2, 8], an id of 8 gives
            // index 1.
            var action = actions.FirstOrDefault(c => c.ActionId == actionId);
            if (action != null)
            {
                return actions.IndexOf(action);
            }

            return -1;
        }
    }
}
