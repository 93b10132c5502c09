/*
 * Keeps mapped lifts on a view, replacing the whole list or adding and removing one at a time.
 */
using System.Collections.Generic;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.View
{
    public interface IMapLifts
    {
		void SetLifts(List<MappedLift> lifts);

		void Add(MappedLift lift);
		void Remove(MappedLift lift);
	}
}
