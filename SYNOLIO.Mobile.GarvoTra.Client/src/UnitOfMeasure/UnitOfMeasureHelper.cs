/*
 * Builds the fixed list of units of measure from the UnitOfMeasureType enum, and resolves the
 * default weighing unit from the synced UnitOfMeasurement entities and the system configuration.
 * Both default lookups read the configured unit id and match it against entities gathered by a
 * GetAllEntitiesMessage broadcast. When nothing matches, they fall back to Ton or Kilogram from
 * the built list. One form delivers its result through a callback inside the configuration
 * broadcast; the other queries the entity manager directly and returns it. IsDisposalUOMValid uses
 * the same configuration key to check that the default unit exists and is not deleted.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.UnitOfMeasure
{
	using SYNOLIO.Broadcast;
	using SYNOLIO.Mobile.GarvoTra.Entity;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using SYNOLIO.Mobile.Client;
	using SYNOLIO.Mobile.GarvoTra.Client.Resources;
	using SYNOLIO.Mobile.Client.Broadcast.Entity;
	using SYNOLIO.Mobile.Client.Sync;

	public static class UnitOfMeasureHelper
	{
		/// <summary>
		/// Builds a new list on every read, with one entry for each enum value that has a case
		/// below; values with no case are left out, and callers that use First on this list depend
		/// on Ton and Kilogram being covered.
		/// </summary>
		public static List<UnitOfMeasurement> UOMs
		{
			get
			{
				var uomList = new List<UnitOfMeasurement>();
				foreach (var uomType in Enum.GetValues(typeof(UnitOfMeasureType)).Cast<UnitOfMeasureType>())
				{
					var uomIns = new UnitOfMeasurement();
					switch (uomType)
					{
						case UnitOfMeasureType.Tonne:
							uomIns.UnitOfMeasure = UnitOfMeasureType.Tonne;
							uomIns.Category = UnitOfMeasureCategory.Weight;
							uomIns.Description = strings.Tonne;
							uomIns.Code = strings.Tonne_Code;
							uomList.Add(uomIns);
							break;
						case UnitOfMeasureType.Ton:
							uomIns.UnitOfMeasure = UnitOfMeasureType.Ton;
							uomIns.Category = UnitOfMeasureCategory.Weight;
							uomIns.Description = strings.Ton;
							uomIns.Code = strings.Ton_Code;
							uomList.Add(uomIns);
							break;
						case UnitOfMeasureType.Pound:
							uomIns.UnitOfMeasure = UnitOfMeasureType.Pound;
							uomIns.Category = UnitOfMeasureCategory.Weight;
							uomIns.Description = strings.Pound;
							uomIns.Code = strings.Pound_Code;
							uomList.Add(uomIns);
							break;
						case UnitOfMeasureType.CubicMetre:
							uomIns.UnitOfMeasure = UnitOfMeasureType.CubicMetre;
							uomIns.Category = UnitOfMeasureCategory.Volume;
							uomIns.Description = strings.CubicMetre;
							uomIns.Code = strings.CubicMetre_Code;
							uomList.Add(uomIns);
							break;
						case UnitOfMeasureType.CubicYard:
							uomIns.UnitOfMeasure = UnitOfMeasureType.CubicYard;
							uomIns.Category = UnitOfMeasureCategory.Volume;
							uomIns.Description = strings.CubicYard;
							uomIns.Code = strings.CubicYard_Code;
							uomList.Add(uomIns);
							break;
						case UnitOfMeasureType.Each:
							uomIns.UnitOfMeasure = UnitOfMeasureType.Each;
							uomIns.Category = UnitOfMeasureCategory.Piece;
							uomIns.Description = strings.Each;
							uomIns.Code = strings.Each_Code;
							uomList.Add(uomIns);
							break;
						case UnitOfMeasureType.Foot:
							uomIns.UnitOfMeasure = UnitOfMeasureType.Foot;
							uomIns.Category = UnitOfMeasureCategory.Distance;
							uomIns.Description = strings.Foot;
							uomIns.Code = strings.Foot_Code;
							uomList.Add(uomIns);
							break;
						case UnitOfMeasureType.Gallon:
							uomIns.UnitOfMeasure = UnitOfMeasureType.Gallon;
							uomIns.Category = UnitOfMeasureCategory.Volume;
							uomIns.Description = strings.Gallon;
							uomIns.Code = strings.Gallon_Code;
							uomList.Add(uomIns);
							break;
						case UnitOfMeasureType.GallonUS:
							uomIns.UnitOfMeasure = UnitOfMeasureType.GallonUS;
							uomIns.Category = UnitOfMeasureCategory.Volume;
							uomIns.Description = strings.GallonUS;
							uomIns.Code = strings.GallonUS_Code;
							uomList.Add(uomIns);
							break;
						case UnitOfMeasureType.Inch:
							uomIns.UnitOfMeasure = UnitOfMeasureType.Inch;
							uomIns.Category = UnitOfMeasureCategory.Distance;
							uomIns.Description = strings.Inch;
							uomIns.Code = strings.Inch_Code;
							uomList.Add(uomIns);
							break;
						case UnitOfMeasureType.Kilogram:
							uomIns.UnitOfMeasure = UnitOfMeasureType.Kilogram;
							uomIns.Category = UnitOfMeasureCategory.Weight;
							uomIns.Description = strings.Kilogram;
							uomIns.Code = strings.Kilogram_Code;
							uomList.Add(uomIns);
							break;
						case UnitOfMeasureType.Kilometre:
							uomIns.UnitOfMeasure = UnitOfMeasureType.Kilometre;
							uomIns.Category = UnitOfMeasureCategory.Distance;
							uomIns.Description = strings.Kilometre;
							uomIns.Code = strings.Kilometre_Code;
							uomList.Add(uomIns);
							break;
						case UnitOfMeasureType.Litre:
							uomIns.UnitOfMeasure = UnitOfMeasureType.Litre;
							uomIns.Category = UnitOfMeasureCategory.Volume;
							uomIns.Description = strings.Litre;
							uomIns.Code = strings.Litre_Code;
							uomList.Add(uomIns);
							break;
						case UnitOfMeasureType.Load:
							uomIns.UnitOfMeasure = UnitOfMeasureType.Load;
							uomIns.Category = UnitOfMeasureCategory.Volume;
							uomIns.Description = strings.Load;
							uomIns.Code = strings.Load_Code;
							uomList.Add(uomIns);
							break;
						case UnitOfMeasureType.Mile:
							uomIns.UnitOfMeasure = UnitOfMeasureType.Mile;
							uomIns.Category = UnitOfMeasureCategory.Distance;
							uomIns.Description = strings.Mile;
							uomIns.Code = strings.Mile_Code;
							uomList.Add(uomIns);
							break;
						// None is kept as an entry with an empty description and code rather than
						// skipped.
						case UnitOfMeasureType.None:
							uomIns.UnitOfMeasure = UnitOfMeasureType.None;
							uomIns.Category = UnitOfMeasureCategory.None;
							uomIns.Description = string.Empty;
							uomIns.Code = string.Empty;
							uomList.Add(uomIns);
							break;
					}

				}
				return uomList;
			}
		}

		/// <summary>
		/// Broadcasts two messages in order: the first stores all unit entities in a local list,
		/// and the second, for configuration entities, picks the default inside its callback and
		/// passes it to callback. The lookup depends on the first message's callback having filled
		/// the list before the second one reads it; if it has not, the list is still empty and the
		/// fallback unit is used.
		/// </summary>
		public static void GetDefaultWeighingUnitOfMeasurement(IBroadcaster broadcast, Action<UnitOfMeasurement> callback)
		{
			UnitOfMeasurement defaultWeighingUnitOfMeasure = null;
			var unitOfMeasurements = new List<UnitOfMeasurement>();
			// A null result becomes an empty list, so the later FirstOrDefault never runs on null.
			broadcast.Broadcast(new GetAllEntitiesMessage<UnitOfMeasurement>((units) => unitOfMeasurements = units?.ToList() ?? new List<UnitOfMeasurement>()));
			broadcast.Broadcast(new GetAllEntitiesMessage<SystemConfigurationEntity>(true, (sysconfigs) =>
			{
				if (sysconfigs != null && sysconfigs.Count > 0)
				{
					// A missing key gives 0, and any value of zero or below skips the lookup; for
					// example, a value of 12 selects the entity whose UnitOfMeasurementId is 12,
					// if one exists.
					var defaultUnitOfMeasureConfig = sysconfigs.FirstOrDefault(sce => sce.Name == SystemConfigurationEntity.Key_DefaultUnitOfMeasureId)?.GetValue<int>() ?? 0;
					if (defaultUnitOfMeasureConfig > 0)
					{
						defaultWeighingUnitOfMeasure = unitOfMeasurements.FirstOrDefault(X => X.UnitOfMeasurementId == defaultUnitOfMeasureConfig);
					}
				}
				// Reached when the configuration is empty, the key is absent or not positive, or
				// no entity has the configured id.
				if (defaultWeighingUnitOfMeasure is null)
				{
					// The display setting chooses Ton for imperial and Kilogram otherwise; First
					// cannot throw here because both types have cases in UOMs.
					var fallbackUnit = GarvoTraConfigurationCollection.Instance.IsUnitsDisplayedAsImperial ? UnitOfMeasureType.Ton : UnitOfMeasureType.Kilogram;
					defaultWeighingUnitOfMeasure = UOMs.First(x => x.UnitOfMeasure == fallbackUnit);
				}
				callback(defaultWeighingUnitOfMeasure);
			}));
		}

		/// <summary>
		/// Synchronous form of the lookup above: units still arrive through a broadcast callback,
		/// but configuration comes from the entity manager and the result is returned, with the
		/// same matching and fallback rules.
		/// </summary>
		public static UnitOfMeasurement GetDefaultWeighingUnitOfMeasurement(this IApplicationManager applicationManager)
		{
			UnitOfMeasurement defaultWeighingUnitOfMeasure = null;
			var unitOfMeasurements = new List<UnitOfMeasurement>();
			// The list starts empty, so if the callback has not run by the next lines, no
			// configured id matches and the fallback applies.
			applicationManager.Broadcast(new GetAllEntitiesMessage<UnitOfMeasurement>((units) => unitOfMeasurements = units?.ToList() ?? new List<UnitOfMeasurement>()));
			var sysconfigEntities = applicationManager.EntityManager.GetAll<SystemConfigurationEntity>(EntityQueue.SubmitAndReturn);
			if (sysconfigEntities != null && sysconfigEntities.Count > 0)
			{
				var defaultUnitOfMeasureConfig = sysconfigEntities.FirstOrDefault(sce => sce.Name == SystemConfigurationEntity.Key_DefaultUnitOfMeasureId)?.GetValue<int>() ?? 0;
				if (defaultUnitOfMeasureConfig > 0)
				{
					defaultWeighingUnitOfMeasure = unitOfMeasurements.FirstOrDefault(X => X.UnitOfMeasurementId == defaultUnitOfMeasureConfig);
				}
			}
			if (defaultWeighingUnitOfMeasure is null)
			{
				var fallbackUnit = GarvoTraConfigurationCollection.Instance.IsUnitsDisplayedAsImperial ? UnitOfMeasureType.Ton : UnitOfMeasureType.Kilogram;
				defaultWeighingUnitOfMeasure = UOMs.First(x => x.UnitOfMeasure == fallbackUnit);
			}
			return defaultWeighingUnitOfMeasure;
		}



		/// <summary>
		/// Returns true only when at least one non-deleted unit has PricingBasisId 3 or 7 and the
		/// configured default id names a non-deleted unit; no fallback applies, so a missing or
		/// non-positive default gives false.
		/// </summary>
		public static bool IsDisposalUOMValid(this IApplicationManager applicationManager)
		{
			var unitOfMeasurements = new List<UnitOfMeasurement>();
			applicationManager.Broadcast(new GetAllEntitiesMessage<UnitOfMeasurement>((units) =>
				unitOfMeasurements = units?.ToList() ?? new List<UnitOfMeasurement>()));

			// Checked first, so configuration is not fetched when no such unit exists.
			if (unitOfMeasurements.Any(x => x.PricingBasisId.HasValue && (x.PricingBasisId.Value == 3 || x.PricingBasisId.Value == 7) && !x.IsDeleted) is false)
			{
				return false;
			}

			var sysconfigEntities = applicationManager.EntityManager.GetAll<SystemConfigurationEntity>(EntityQueue.SubmitAndReturn);

			if (sysconfigEntities != null && sysconfigEntities.Count > 0)
			{
				var defaultUnitOfMeasureConfig = sysconfigEntities.FirstOrDefault(sce => sce.Name == SystemConfigurationEntity.Key_DefaultUnitOfMeasureId)?.GetValue<int>() ?? 0;
				if (defaultUnitOfMeasureConfig > 0)
				{
					// Unlike the default lookup, a deleted entity with the configured id does not
					// count here.
					return unitOfMeasurements.Any(x => x.UnitOfMeasurementId == defaultUnitOfMeasureConfig && !x.IsDeleted);
				}
			}
			return false;
		}
	}
}
