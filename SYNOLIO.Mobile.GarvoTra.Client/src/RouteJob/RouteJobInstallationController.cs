using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.Util;
using SYNOLIO.Mobile.GarvoTra.Client.RouteJob.View;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Settings;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request.Dialog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SYNOLIO.Mobile.GarvoTra.Client.RouteJob
{
	/// <summary>
	/// Controller for the job installation portion of a route job.
	/// </summary>
	public class RouteJobInstallationController : RouteJobController<IRouteJobInstallationView>
	{
		/// <summary>
		/// A collection of route job charges.
		/// </summary>
		protected List<RouteJobCharge> Charges { get; private set; }

		/// <summary>
		/// A collection of the route job consumables.
		/// </summary>
		protected List<RouteJobConsumable> Consumables { get; private set; }

		/// <summary>
		/// A collection of the route job payments.
		/// </summary>
		protected List<RouteJobPayment> Payments { get; private set; }

		/// <summary>
		/// Initializes the <see cref="RouteJobInstallationController" /> instance.
		/// </summary>
		/// <param name="broadcastController">Instance of <see cref="IBroadcastController" /> that will generate and manage broadcast work items.</param>
		/// <param name="applicationManager">The <see cref="IApplicationManager" /> instance containing the current application state.</param>
		/// <param name="mobileConfiguration">Instance of <see cref="IMobileConfiguration"/> that provides required access to server side configuration.</param>
		/// <param name="bluetoothConfiguration">Instance of <see cref="IBluetoothConfiguration"/> that provides required access to bluetooth configuration.</param>
		/// <param name="tagReadHelper">Instance of <see cref="ITagReadHelper"/> containing helpers that assist with creating a mapping electronics tag details.</param>
		/// <param name="asyncBroadcaster">Instance of <see cref="IAsyncBroadcaster"/> used to send limited broadcast messages asynchronously.</param>
		/// <param name="systemConfigurationProvider">The <see cref="ISystemConfigurationProvider"/> that can be used to access system configuration options.</param>
		/// <param name="settingsService">The <see cref="ISettingsService"/> that can be used to access persisted user settings.</param>
		public RouteJobInstallationController(
			IBroadcastController broadcastController,
			IApplicationManager applicationManager,
			IMobileConfiguration mobileConfiguration,
			IBluetoothConfiguration bluetoothConfiguration,
			ITagReadHelper tagReadHelper,
			IAsyncBroadcaster asyncBroadcaster,
			ISystemConfigurationProvider systemConfigurationProvider,
			IToaster toaster,
			ISettingsService settingsService)
			: base(broadcastController, applicationManager, mobileConfiguration, bluetoothConfiguration, tagReadHelper, asyncBroadcaster, systemConfigurationProvider, toaster, settingsService)
		{
		}

		/// <inheritdoc />
		public override void AttachView(IRouteJobInstallationView viewType)
		{
			base.AttachView(viewType);

			viewType.AddRouteJobCharges += AddRouteJobCharges;
			viewType.AddRouteJobConsumables += AddRouteJobConsumables;
			viewType.UpdateRouteJobCharge += UpdateRouteJobCharges;
			viewType.RemoveRouteJobCharge += RemoveRouteJobCharge;
			viewType.RemoveRouteJobConsumable += RemoveRouteJobConsumable;
			viewType.UpdateRouteJobConsumable += UpdateRouteJobConsumables;
			viewType.CalculateCosts += OnCalculateCosts;
			viewType.UpdateRouteJobPayment += UpdateRouteJobPayment;
			viewType.RemoveRouteJobPayment += RemoveRouteJobPayment;
		}

		protected override void OnActivated(object sender, EventArgs e)
		{
			base.OnActivated(sender, e);

			RefreshCharges();
			RefreshConsumables();
			RefreshPayments();
		}

		/// <inheritdoc />
		protected override void OnComplete()
		{
			// A docket prompt is offered only when printing is enabled and this job's docket has
			// not been printed yet; otherwise completion proceeds directly.
			if (this.isZebraPrintingEnabled && this.RouteJob != null && !this.RouteJob.IsDocketPrinted)
			{
				Broadcast(new ShowChoiceDialogMessage(this, 
					strings.PrintJobDocket_Header, strings.PrintJobDocket_Text, false,
					(choice) =>
					{
						if (choice == DialogChoice.Yes)
						{
							// Printing and the wait for it run on a separate thread so the dialog
							// callback returns at once and the polling loop does not block the
							// caller.
							var printThread = new Thread(() =>
							{
								this.OnPrintRouteJobDetails();

								// Polls every 500 ms until the print flag clears; if it never
								// clears, this thread never finishes and completion never happens.
								while (this.isPrinting)
								{
									Thread.Sleep(500);
								}

								// Completion only follows a successful print; if the docket is
								// still unprinted, the job stays open so the worker can try again.
								if (this.RouteJob.IsDocketPrinted)
								{
									base.OnComplete();
								}
							})
							{
								Priority = ThreadPriority.Normal
							};

							printThread.Start();
						}
						else
						{
							// Declining to print still completes the job, leaving the docket
							// unprinted.
							base.OnComplete();
						}
					}, true));
			}
			else
			{
				base.OnComplete();
			}
		}

		/// <summary>
		/// Called when the view has requested that route job charges be added to the route job.
		/// </summary>
		/// <param name="chargeIds">A list of charge id's to be added to the route job.</param>
		private void AddRouteJobCharges(List<int> chargeIds)
		{
			// Ids with no matching entry in the current Charges list, or not among the job's
			// expected charges, are skipped without error.
			foreach (var chargeId in chargeIds)
			{
				var extraCharge = Charges.FirstOrDefault(c => c.ChargeId == chargeId);
				if (extraCharge != null && RouteJob.ExpectedCharges.Any(e => e.ChargeId.Equals(extraCharge.ChargeId)))
				{
					foreach (var charge in RouteJob.ExpectedCharges.Where(ec => ec.ChargeId.Equals(extraCharge.ChargeId)))
					{
						// Adding a charge sets its actual quantity to the expected quantity for
						// every expected charge that shares the id.
						charge.ActualQuantity = charge.ExpectedQuantity;
					}
				}
			}

			RefreshCharges();
		}

		private void UpdateRouteJobCharges(int chargeId, decimal? actualQuantity)
		{
			foreach (var charge in RouteJob.ExpectedCharges.Where(ec => ec.ChargeId.Equals(chargeId)))
			{
				charge.ActualQuantity = actualQuantity;
			}

			RefreshCharges();
		}

		private void RemoveRouteJobCharge(int chargeId)
		{
			foreach (var charge in RouteJob.ExpectedCharges.Where(ec => ec.ChargeId.Equals(chargeId)))
			{
				// A null actual quantity marks the charge as not used; RefreshCharges then leaves
				// it out of ActualCharges.
				charge.ActualQuantity = null;
			}

			RefreshCharges();
		}

		/// <summary>
		/// Refresh the charge lists on the screen.
		/// </summary>
		private void RefreshCharges()
		{
			// The list is rebuilt from scratch on every refresh, so a charge that drops out of the
			// entity set also drops off the screen.
			Charges = new List<RouteJobCharge>();

			Broadcast(new GetAllEntitiesMessage<ChargeEntity>((charges) =>
			{
				foreach (var charge in charges)
				{
					// Only charges that appear among the job's expected charges are shown; the
					// first match is used if an id repeats.
					var expectedCharge = RouteJob.ExpectedCharges.FirstOrDefault(ec => ec.ChargeId.Equals(charge.ChargeId));
					if (expectedCharge != null)
					{
						var routeJobCharge = new RouteJobCharge
						{
							ChargeId = charge.ChargeId,
							Name = charge.Name,
							UOMName = charge.UOMName,
							IsExpected = expectedCharge.IsExpected,
							ExpectedQuantity = expectedCharge.ExpectedQuantity,
							ActualQuantity = expectedCharge.ActualQuantity
						};

						Charges.Add(routeJobCharge);
					}
				}
			}));

			// This runs after the broadcast and reads Charges, so it assumes the entity callback
			// has already filled the list by the time Broadcast returns.
			RouteJob.ActualCharges = Charges.Where(c => c.ActualQuantity.HasValue).ToList();
			View.SetCharges(Charges);
		}

		/// <summary>
		/// Called when the view has requested that route job consumables be added to the route job.
		/// </summary>
		/// <param name="consumableIds">A list of consumable id's to be added to the route job.</param>
		private void AddRouteJobConsumables(List<int> consumableIds)
		{
			foreach (int consumableId in consumableIds)
			{
				var extraConsumable = Consumables.FirstOrDefault(c => c.ConsumableId == consumableId);
				// Ids that are not in the current Consumables list, or not expected on this job,
				// are ignored.
				if (extraConsumable != null && RouteJob.ExpectedConsumables.Any(e => e.ExpectedConsumableEntityId.Equals(extraConsumable.ConsumableId)))
				{
					foreach (var consumable in RouteJob.ExpectedConsumables.Where(ec => ec.ExpectedConsumableEntityId.Equals(extraConsumable.ConsumableId)))
					{
						consumable.ActualQuantity = consumable.ExpectedQuantity;
					}
				}
			}

			RefreshConsumables();
		}

		private void UpdateRouteJobConsumables(int consumableId, decimal? actualQuantity)
		{
			foreach (var consumable in RouteJob.ExpectedConsumables.Where(ec => ec.ExpectedConsumableEntityId.Equals(consumableId)))
			{
				consumable.ActualQuantity = actualQuantity;
			}

			RefreshConsumables();
		}

		private void RemoveRouteJobConsumable(int consumableId)
		{
			foreach (var consumable in RouteJob.ExpectedConsumables.Where(ec => ec.ExpectedConsumableEntityId.Equals(consumableId)))
			{
				consumable.ActualQuantity = null;
			}

			RefreshConsumables();
		}

		/// <summary>
		/// Refresh the consumable lists on the screen.
		/// </summary>
		private void RefreshConsumables()
		{
			Consumables = new List<RouteJobConsumable>();

			Broadcast(new GetAllEntitiesMessage<ConsumableEntity>((consumables) =>
			{
				// Iterates over the expected consumables rather than the entities, so one
				// consumable listed twice on the job shows as two rows.
				foreach (var expectedConsumable in RouteJob.ExpectedConsumables)
				{
					var consumable = consumables.FirstOrDefault(ec => ec.ConsumableId.Equals(expectedConsumable.ExpectedConsumableEntityId));
					if (consumable != null)
					{
						var routeJobConsumable = new RouteJobConsumable
						{
							ConsumableId = consumable.ConsumableId,
							Name = consumable.Name,
							ExpectedQuantity = expectedConsumable.ExpectedQuantity,
							ActualQuantity = expectedConsumable.ActualQuantity,
							AdditionalInfo = consumable.AdditionalInfo,
							IsExpected = expectedConsumable.IsExpected
						};

						Consumables.Add(routeJobConsumable);
					}
				}
			}));

			// Like the charge refresh, this relies on the callback having already filled
			// Consumables when Broadcast returns.
			RouteJob.ActualConsumables = Consumables.Where(c => c.ActualQuantity.HasValue).ToList();

			// Consumables with larger expected quantities come first, and ties are ordered by
			// name.
			View.SetConsumables(Consumables.OrderByDescending(c => c.ExpectedQuantity).ThenBy(c => c.Name).ToList());
		}

		private void OnCalculateCosts()
		{
			// Uses the Charges and Consumables built by the most recent refresh, so those
			// refreshes must run before costs are calculated.
			RouteJob.ChargeBreakdowns = CostsHelper.CalculateCosts(this, RouteJob, Charges, Consumables);

			// A null or empty breakdown gives a total of zero rather than failing.
			RouteJob.TotalChargeAmount = RouteJob.ChargeBreakdowns == null || RouteJob.ChargeBreakdowns.Count == 0 ? decimal.Zero : RouteJob.ChargeBreakdowns.Sum(x => x.TotalAmount);
		}

		private void UpdateRouteJobPayment(RouteJobPayment payment)
		{
			// Payments are matched by GUID: an unseen GUID adds a new payment, while a known one
			// has its type, details and amount overwritten in place.
			if (RouteJob.Payments.Any(p => p.GUID.Equals(payment.GUID)))
			{
				foreach (var routeJobPayment in RouteJob.Payments.Where(rp => rp.GUID.Equals(payment.GUID)))
				{
					routeJobPayment.Type = payment.Type;
					routeJobPayment.Details = payment.Details;
					routeJobPayment.Amount = payment.Amount;
				}
			}
			else
			{
				RouteJob.Payments.Add(payment);
			}

			RefreshPayments();
		}

		private void RemoveRouteJobPayment(Guid paymentGuid)
		{
			// Removes every payment with this GUID; an unknown GUID changes nothing.
			RouteJob.Payments.RemoveAll(p => p.GUID.Equals(paymentGuid));

			RefreshPayments();
		}

		private void RefreshPayments()
		{
			// The received total is recalculated from all payments on each refresh; with no
			// payments it is zero.
			RouteJob.TotalReceivedAmount = RouteJob.Payments.Sum(p => p.Amount);

			// The view gets its own list, so adding or removing items there does not change
			// RouteJob.Payments, though the payment objects themselves are shared.
			Payments = new List<RouteJobPayment>();
			Payments.AddRange(RouteJob.Payments);

			View.SetPayments(Payments);
		}
	}
}
