/*
 * Drives a screen for creating one site order for the customer site in CustomerSite. Initialise
 * builds a draft Order from configuration. Each activation pushes the draft to the view and
 * reloads three dependent lists in turn: service agreements, then services, then job prices. Each
 * deactivation copies the view's choices back into Order. OnSave validates those choices, may ask
 * for confirmation, and then posts the order followed by its job links.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Dialog;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Request.Dialog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
	public class OrderController : GarvoTraBaseController<IOrderView>
	{
		#region Properties

		public CustomerSiteLocationEntity CustomerSite { get; set; }
		public SiteOrderEntity Order { get; set; }

		public IList<ServiceAgreementEntity> CustomerSiteServiceAgreements { get; set; }
		public IList<ServiceEntity> ServiceAgreementServices { get; set; }
		public IList<ServiceAgreementPriceEntity> ServiceAgreementPrices { get; set; }
		/// <summary>
		/// Holds the job prices picked in the view, captured on deactivation and handed back to the
		/// view once prices reload on the next activation; Initialise does not assign it.
		/// </summary>
		public IList<ServiceAgreementPriceEntity> SelectedServiceAgreementPrices { get; set; }

		#endregion

		#region Constructor

		public OrderController(IBroadcastController broadcastController, IToaster toaster)
			: base(broadcastController, toaster)
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Wires the view's events to this controller; handlers are only added here, so attaching
		/// the same view twice would subscribe them twice.
		/// </summary>
		public override void AttachView(IOrderView viewType)
		{
			viewType.ServiceAgreementChanged += OnServiceAgreementChanged;
			viewType.ServiceChanged += OnServiceChanged;
			viewType.Save += OnSave;
			viewType.Cancel += OnCancel;
		}

		public override void Initialise(IDictionary<string, object> args)
		{
			base.Initialise(args);

			// CustomerSite must be non-null once base.Initialise has run, otherwise an
			// ArgumentException stops initialisation.
			if (CustomerSite == null)
			{
				throw new ArgumentException(strings.Exception_MissingCustomerSiteArgument);
			}

			// Runs before the draft is built from the same configuration ids; any id equal to zero
			// leads to an error dialog and Close.
			CheckForRequiredSettings();

			// Draft order with a fresh GUID, today as ProcessFrom and priority 1; agreement and
			// service ids of 0 mean nothing is selected yet.
			Order = new SiteOrderEntity()
			{
				GUID = Guid.NewGuid(),
				AccessContact = "",
				CompanyOutletId = GarvoTraConfigurationCollection.Instance.CompanyOutletId,
				CustomerOrderNo = "",
				CustomerSiteId = CustomerSite.CustomerSiteId,
				DestinationLocationId = GarvoTraConfigurationCollection.Instance.DestinationId,
				ItemTimeStamp = DateTime.Now,
				MaterialClassId = GarvoTraConfigurationCollection.Instance.MaterialClassId,
				MaterialId = GarvoTraConfigurationCollection.Instance.MaterialId,
				OrderBy = "",
				PriorityId = 1,
				ProcessFrom = DateTime.Today,
				ServiceAgreementId = 0,
				ServiceId = 0
			};
		}

		#endregion

		#region View State

		protected override void OnActivated(object sender, EventArgs e)
		{
			base.OnActivated(sender, e);

			View.SetCustomerSite(CustomerSite);
			View.SetProcessFrom(Order.ProcessFrom);
			// The refreshes are nested because each later refresh reads the selection from the
			// view, so the previous list must be loaded and its selection set first. Where,
			// DefaultIfEmpty(null) and FirstOrDefault yield null when no id matches, e.g. a new
			// order's ServiceAgreementId of 0 selects nothing.
			RefreshCustomerSiteServiceAgreements(() =>
			{
				View.SetSelectedServiceAgreement(CustomerSiteServiceAgreements.Where(sa => sa.ServiceAgreementId == Order.ServiceAgreementId).DefaultIfEmpty(null).FirstOrDefault());
				RefreshServiceAgreementServices(() =>
				{
					View.SetSelectedService(ServiceAgreementServices.Where(s => s.ServiceId == Order.ServiceId).DefaultIfEmpty(null).FirstOrDefault());
					RefreshServiceAgreementPrices(() =>
					{
						View.SetSelectedJobPrices(SelectedServiceAgreementPrices);
					});
				});
			});
			// Runs straight away, without waiting for the asynchronous refresh chain above.
			View.SetNotes(Order.Notes);
		}

		protected override void OnDeactivated(object sender, EventArgs e)
		{
			base.OnDeactivated(sender, e);

			// A cleared date falls back to today, and missing selections are stored as 0, which
			// matches no item on the next activation.
			Order.ProcessFrom = View.GetProcessFrom() ?? DateTime.Today;
			Order.Notes = View.GetNotes();
			Order.ServiceAgreementId = View.GetSelectedServiceAgreement()?.ServiceAgreementId ?? 0;
			Order.ServiceId = View.GetSelectedService()?.ServiceId ?? 0;

			var selectedJobs = View.GetSelectedJobPrices();
			SelectedServiceAgreementPrices = selectedJobs;
		}

		private void OnServiceAgreementChanged()
		{
			// Reloads the service list for the newly selected agreement, read back from the view,
			// with no follow-up callback.
			RefreshServiceAgreementServices(null);
		}

		private void OnServiceChanged()
		{
			RefreshServiceAgreementPrices(null);
		}

		/// <summary>
		/// Checks agreement, service and date in that order; each failure shows a message and
		/// returns, keeping any fields already copied into Order.
		/// </summary>
		private void OnSave()
		{
			if (View.GetSelectedServiceAgreement() == null)
			{
				Broadcast(new ShowMessageDialogMessage(this, strings.Missing, strings.PleaseSelectServiceAgreement));
				return;
			}

			Order.ServiceAgreementId = View.GetSelectedServiceAgreement().ServiceAgreementId;

			if (View.GetSelectedService() == null)
			{
				Broadcast(new ShowMessageDialogMessage(this, strings.Missing, strings.PleaseSelectService));
				return;
			}

			Order.ServiceId = View.GetSelectedService().ServiceId;

			if(View.GetProcessFrom() == null)
			{
				Broadcast(new ShowMessageDialogMessage(this, strings.Missing, strings.PleaseProvideProcessFromDate));
				return;
			}

			Order.ProcessFrom = View.GetProcessFrom().Value;

			Order.Notes = View.GetNotes();

			var selectedJobs = View.GetSelectedJobPrices();

			// With no jobs selected the user gets a Yes/No confirmation, and only Yes saves the
			// order.
			if (selectedJobs.Count < 1)
			{
				Broadcast<ShowChoiceDialogMessage>(new ShowChoiceDialogMessage(this, strings.Confirm, strings.NoJobsAllocated, false, (choice) =>
                {
                    if (choice == DialogChoice.Yes)
                    {
                        SaveOrderAndJobs(selectedJobs);
                    }
                }, true));
            }
			else
			{
	            SaveOrderAndJobs(selectedJobs);
            }
        }


        private void OnCancel()
		{
			Close();
		}

		/// <summary>
		/// Every selected price must have a ServiceAgreementPriceId, because Value is read on each
		/// one.
		/// </summary>
		private void SaveOrderAndJobs(IList<ServiceAgreementPriceEntity> selectedJobs)
		{
			// update to a new guid for now to avoid overwriting instances of this order
			Order.GUID = Guid.NewGuid();

			var jobsToAttachToOrder = new ServiceAgreementPricesForNewJobsEntity
			{
				SiteOrderGuid = Order.GUID,
				ServiceAgreementPriceIds = selectedJobs.Select(sap => sap.ServiceAgreementPriceId.Value).ToArray()
			};

			// The job link is posted only once the order post completes, because it refers to the
			// order by SiteOrderGuid. The success dialog is shown once both posts complete.
			Broadcast(new PostEntityMessage<SiteOrderEntity>(Order, () =>
			{
				Broadcast(new PostEntityMessage<ServiceAgreementPricesForNewJobsEntity>(jobsToAttachToOrder, () =>
				{
					// The success text is formatted with the number of jobs and the customer name,
					// and the screen closes only after that dialog is dismissed.
					Broadcast(new ShowMessageDialogMessage(this, strings.Success, string.Format(strings.NewOrderSubmitted, selectedJobs.Count, CustomerSite.CustomerName), false, () =>
					{	
						Close();
					}, true));
				}));
			}));
        }


        /// <summary>
        /// Collects the name of each required configuration id that is zero; e.g. DestinationId and
        /// MaterialId both zero give a message ending in "DestinationId, \nMaterialId".
        /// </summary>
        private void CheckForRequiredSettings()
		{
			var missingRequirements = new List<string>();

			if (GarvoTraConfigurationCollection.Instance.CompanyOutletId == 0)
			{
				missingRequirements.Add("CompanyOutletId");
			}

			if (GarvoTraConfigurationCollection.Instance.DestinationId == 0)
			{
				missingRequirements.Add("DestinationId");
			}

			if (GarvoTraConfigurationCollection.Instance.MaterialClassId == 0)
			{
				missingRequirements.Add("MaterialClassId");
			}

			if (GarvoTraConfigurationCollection.Instance.MaterialId == 0)
			{
				missingRequirements.Add("MaterialId");
			}

			if(missingRequirements.Count > 0)
			{
                Broadcast(new ShowMessageDialogMessage(this, strings.Error, strings.Error_PleaseCheckConfiguration + "\n" + string.Join(", \n", missingRequirements)));
    
                Close();
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Throws when no view is attached; otherwise stores the loaded agreements, shows them in
		/// the view and then runs the optional callback.
		/// </summary>
		private void RefreshCustomerSiteServiceAgreements(Action callback)
		{
			if (View == null)
			{
				throw new InvalidOperationException(strings.Exception_RefreshServiceAgreementPricesCantBeRun);
			}

			GetCustomerSiteServiceAgreements(CustomerSite, (customerSiteServiceAgreements) =>
			{
				CustomerSiteServiceAgreements = customerSiteServiceAgreements;
				View.SetServiceAgreements(CustomerSiteServiceAgreements);

				callback?.Invoke();
			});
		}

		/// <summary>
		/// Fetches three entity sets one inside another, so the joins below run only once all three
		/// have arrived.
		/// </summary>
		private void GetCustomerSiteServiceAgreements(CustomerSiteLocationEntity customerSite, Action<IList<ServiceAgreementEntity>> callback)
		{
			Broadcast(new GetAllEntitiesMessage<CustomerSiteCustomerServiceAgreementEntity>(true, allCustomerSiteCustomerServiceAgreements =>
			{
				// This filter is lazy and is only evaluated inside the innermost callback.
				var customerSiteCustomerServiceAgreements = allCustomerSiteCustomerServiceAgreements.Where(cscsa => cscsa.CustomerSiteId == customerSite.CustomerSiteId);

				Broadcast(new GetAllEntitiesMessage<CustomerServiceAgreementEntity>(true, allCustomerServiceAgreements =>
				{
					Broadcast(new GetAllEntitiesMessage<ServiceAgreementEntity>(true, allServiceAgreements =>
					{
					#pragma warning disable CS8603 // Possible null reference return.
                        // Agreements linked to this site through one of the customer's agreements,
                        // skipping deleted links and deleted agreements; grouping by
                        // ServiceAgreementId keeps one entry per agreement.
                        var services =
							from cscsa in customerSiteCustomerServiceAgreements
							join csa in allCustomerServiceAgreements on cscsa.CustomerServiceAgreementId equals csa.CustomerServiceAgreementId
							join s in allServiceAgreements on csa.ServiceAgreementId equals s.ServiceAgreementId

							where !cscsa.IsDeleted && !s.IsDeleted && csa.CustomerId == customerSite.CustomerId

							group s by s.ServiceAgreementId into distinctServiceAgreements
							select distinctServiceAgreements.FirstOrDefault();
                        #pragma warning restore CS8603 // Possible null reference return.

                        // Adds agreements that the customer's agreement marks as valid for all
                        // sites, again one per id.
                        var servicesForAllSites = from csa in allCustomerServiceAgreements
												  join s in allServiceAgreements on csa.ServiceAgreementId equals s.ServiceAgreementId

												  where !s.IsDeleted && csa.CustomerId == customerSite.CustomerId && csa.IsForAllSites

												  group s by s.ServiceAgreementId into distinctServiceAgreements
												  select distinctServiceAgreements.FirstOrDefault();

						// Concat keeps both sets unchanged and does not remove ids present in
						// both.
						var customerSiteServiceAgreements = services.Concat(servicesForAllSites);

						callback(customerSiteServiceAgreements.ToList());

					}));
				}));
			}));
		}

		private void RefreshServiceAgreementServices(Action callback)
		{
			if (View == null)
			{
				throw new InvalidOperationException(strings.Exception_RefreshServiceAgreementPricesCantBeRun);
			}

			var serviceAgreement = View.GetSelectedServiceAgreement();

			// With no agreement selected the service list becomes empty, and the callback runs at
			// once without any fetch.
			if (serviceAgreement == null)
			{
				ServiceAgreementServices = new List<ServiceEntity>();
				View.SetServices(ServiceAgreementServices);

				callback?.Invoke();

				return;
			}

			GetServiceAgreementServices(serviceAgreement.ServiceAgreementId, (serviceAgreementServices) =>
			{
				ServiceAgreementServices = serviceAgreementServices;
				View.SetServices(ServiceAgreementServices);

				callback?.Invoke();
			});
		}

		private void RefreshServiceAgreementPrices(Action callback)
		{
			if (View == null)
			{
				throw new InvalidOperationException(strings.Exception_RefreshServiceAgreementPricesCantBeRun);
			}

			var serviceAgreement = View.GetSelectedServiceAgreement();
			var service = View.GetSelectedService();

			// Prices need both an agreement and a service; without either the price list is
			// emptied and the callback runs immediately.
			if (serviceAgreement == null || service == null)
			{
				ServiceAgreementPrices = new List<ServiceAgreementPriceEntity>();
				View.SetJobPrices(ServiceAgreementPrices);

				callback?.Invoke();

				return;
			}

			GetServiceAgreementPrices(serviceAgreement.ServiceAgreementId, service.ServiceId, (serviceAgreementPrices) =>
			{
				ServiceAgreementPrices = serviceAgreementPrices;
				View.SetJobPrices(ServiceAgreementPrices);

				callback?.Invoke();
			});
		}

		private void GetServiceAgreementServices(int serviceAgreementId, Action<IList<ServiceEntity>> callback)
		{
			Broadcast(new GetAllEntitiesMessage<ServiceEntity>(true, allServices =>
			{
				Broadcast(new GetAllEntitiesMessage<ServiceAgreementServiceEntity>(true, allServiceAgreementServices =>
				{
					// relevantServiceIds is lazy, so Contains enumerates the filtered links again
					// for every service checked.
					var relevantServiceIds = allServiceAgreementServices.Where(sas => !sas.IsDeleted && sas.ServiceAgreementId == serviceAgreementId).Select(sas => sas.ServiceId);
					var relevantServices = allServices.Where(s => !s.IsDeleted && relevantServiceIds.Contains(s.ServiceId));

					callback(relevantServices.ToList());
				}));
			}));
		}

		private void GetServiceAgreementPrices(int serviceAgreementId, int serviceId, Action<IList<ServiceAgreementPriceEntity>> callback)
		{
			Broadcast(new GetAllEntitiesMessage<ServiceAgreementPriceEntity>(true, allPrices =>
			{
				var relevantPrices = allPrices.Where(p => p.ServiceAgreementId == serviceAgreementId && p.ServiceId == serviceId);
				// Keeps one price per Container and Action pair. OrderByDescending on the boolean
				// puts PricingBasisId 1 first and otherwise keeps source order; e.g. two prices
				// for one container and action with basis 2 then basis 1 yield the basis 1 price,
				// and with bases 2 then 3 the basis 2 price.
				relevantPrices = relevantPrices.GroupBy(pr => new { pr.Container, action = pr.Action })
												.Select(group =>
												{
													return group
														.OrderByDescending(pr => pr.PricingBasisId == 1)
														.FirstOrDefault();
												});

				callback(relevantPrices.ToList());
			}));
		}

		#endregion
	}
}
