/*
 * Describes a material profile attached to a customer site as flat serializable properties. These
 * cover material, container type, waste and shipping details, low and high range pairs such as
 * PHLow and PHHigh, approval status and assorted code strings. Chemical data arrives as five
 * parallel strings delimited by double pipes. The Chemicals property splits them by position into
 * ManifestMaterialProfileChemical rows, dropping repeated names and caching the result. The
 * MobileEntity overrides use the nullable link id as the key, reporting 0 while it is unset, and
 * return Description as the entity description.
 */
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
    [Serializable]
    public class CustomerSiteManifestMaterialProfileEntity : MobileEntity
    {
        public CustomerSiteManifestMaterialProfileEntity()
        {
        }

        #region Properties

        public int? CustomerSiteManifestMaterialProfileId { get; set; }

        public int ManifestMaterialProfileId { get; set; }

        public string Description { get; set; }

        public int? MaterialId { get; set; }

        public string Material { get; set; }

        public int? ContainerTypeId { get; set; }

        public string ContainerType { get; set; }

        public bool IsDeleted { get; set; }

        public int? CustomerSiteId { get; set; }

        public string CustomerSite { get; set; }

        public string WasteCarrierLicenceNumber { get; set; }

        public string WasteName { get; set; }

        public string PackingGroup { get; set; }

        public string CustomerSitePhone { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public string ProfileStatus { get; set; }

        public string WasteGenerationProcess { get; set; }

        public string ShippingName { get; set; }

        public string MaterialState { get; set; }

        public double? PHLow { get; set; }

        public double? PHHigh { get; set; }

        public string Color { get; set; }

        public string StrongOdorDesc { get; set; }

        public string Layers { get; set; }

        public double? SpecificGravityHigh { get; set; }

        public double? SpecificGravityLow { get; set; }

        public double? FreeLiquidsHigh { get; set; }

        public double? FreeLiquidsLow { get; set; }

        public bool? CertOfDestructionDisposalReq { get; set; }

        public string SpecialHandlingInstructions { get; set; }

        public int? DOTDermalCode { get; set; }

        public string ApprovalStatus { get; set; }

        public string TreatmentCodes { get; set; }

        // All chemicals concatenated (delimit with double pipe || chars)
        public string ChemicalNames { get; set; }

        /// <summary>
        /// ChemicalRangeMins, ChemicalRangeMaxes, ChemicalUnits and ChemicalCategories are parallel
        /// "||"-delimited lists, matched to ChemicalNames by position.
        /// </summary>
        public string ChemicalRangeMins { get; set; }

        public string ChemicalRangeMaxes { get; set; }

        public string ChemicalUnits { get; set; }

        public string ChemicalCategories { get; set; }

        public string HazMatCodes { get; set; }

        public string StateCodes { get; set; }

        public string GCode { get; set; }

        public string WCode { get; set; }

        public string HCodes { get; set; }


        /// <summary>
        /// Cache for Chemicals; once built it is never rebuilt, so later changes to the five source
        /// strings are not reflected on the same instance.
        /// </summary>
        private List<ManifestMaterialProfileChemical> _chemicals;

        [XmlIgnore]
        public IList<ManifestMaterialProfileChemical> Chemicals
        {
            get
            {
                // Built lazily on first read; if any of the five strings is null or empty, the
                // list stays empty, and that empty list is cached too.
                if (_chemicals == null)
                {
                    _chemicals = new List<ManifestMaterialProfileChemical>();

                    if (!string.IsNullOrEmpty(ChemicalNames) && !string.IsNullOrEmpty(ChemicalRangeMins) &&
                        !string.IsNullOrEmpty(ChemicalRangeMaxes) && !string.IsNullOrEmpty(ChemicalUnits) &&
                        !string.IsNullOrEmpty(ChemicalCategories))
                    {
                        // StringSplitOptions.None keeps empty segments, so "A||||B" yields three
                        // names, one of them empty, and positions stay aligned across the five
                        // arrays.
                        var chemicalNames = ChemicalNames.Split(new string[] { "||" }, StringSplitOptions.None);
                        var chemicalRangeMins = ChemicalRangeMins.Split(new string[] { "||" }, StringSplitOptions.None);
                        var chemicalRangeMaxes = ChemicalRangeMaxes.Split(new string[] { "||" }, StringSplitOptions.None);
                        var chemicalUnits = ChemicalUnits.Split(new string[] { "||" }, StringSplitOptions.None);
                        var chemicalCategories = ChemicalCategories.Split(new string[] { "||" }, StringSplitOptions.None);

                        if (chemicalNames.Length > 0)
                        {
                            // Every other array is indexed by i, so each must have at least as
                            // many segments as ChemicalNames, or an IndexOutOfRangeException is
                            // thrown.
                            for (var i = 0; i < chemicalNames.Length; i++)
                            {
                                // Duplicate names after trimming are skipped, keeping the first:
                                // names "A || B||A" with mins "1||2||3" give A with Min 1 and B
                                // with Min 2.
                                if (_chemicals.FirstOrDefault(x => x.Name == chemicalNames[i].Trim()) == null)
                                {
                                    // The category segment becomes Description; Min and Max stay
                                    // as trimmed text, not parsed numbers.
                                    var chemical = new ManifestMaterialProfileChemical
                                    {
                                        Name = chemicalNames[i].Trim(),
                                        Description = chemicalCategories[i].Trim(),
                                        Min = chemicalRangeMins[i].Trim(),
                                        Max = chemicalRangeMaxes[i].Trim(),
                                        Units = chemicalUnits[i].Trim()
                                    };

                                    _chemicals.Add(chemical);
                                }
                            }
                        }
                    }
                }

                return _chemicals;
            }
        }

        #endregion Properties

        public override int GetId()
        {
            // GetValueOrDefault returns 0 while the nullable id is unset.
            return CustomerSiteManifestMaterialProfileId.GetValueOrDefault();
        }

        public override void SetId(int id)
        {
            CustomerSiteManifestMaterialProfileId = id;
        }

        public override SyncTypeEnum GetSyncType()
        {
            return SyncTypeEnum.Receivable;
        }

        public override bool NotifyOnArrival()
        {
            return true;
        }

        public override bool Persist()
        {
            return true;
        }

        public override string GetDescription()
        {
            return Description;
        }

        /// <summary>
        /// One parsed row of the Chemicals list; every value is a trimmed string segment.
        /// </summary>
        public class ManifestMaterialProfileChemical
        {
            public string Name { get; set; }

            public string Min { get; set; }

            public string Max { get; set; }

            public string Units { get; set; }

            public string Description { get; set; }
        }
    }
}
