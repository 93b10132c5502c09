/*
 * Stores vehicle checks for the logged-in vehicle and user as JSON files in the local data
 * directory, and reads them back along with their numbered image files. Loads and saves go through
 * LoadDataMessage and SaveDataMessage broadcasts. Each loader reads its local result variable
 * right after Broadcast returns, so it only sees data whose callback has already run. SaveCheck
 * writes the check, then in the save callback turns the check's images into picture files, passes
 * the entity on with SaveEntityMessage and an outbound request, and calls the caller's callback;
 * DeleteChecks then trims old check files. The names built by GetVehicleCheckFilename tie this
 * together, since the image and pruning searches derive their prefixes from them.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.IO;
using SYNOLIO.Mobile.Client.IO;
using SYNOLIO.Mobile.Client.Controller;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck
{
    public class VehicleCheckHelper
    {
        /// <summary>
        /// Extension of check files, without the dot; FileSystemInfo.Extension includes the dot,
        /// which is why every comparison below prefixes ".".
        /// </summary>
        private const String VehicleCheckFileExtension = "vehiclecheck";

        /// <summary>
        /// Extension of the picture JSON files written by TransferPictures and looked up by
        /// LoadCheckImages and DeleteChecks.
        /// </summary>
        private const String ImageFileExtension = "vehiclecheckimage";

        private readonly IBroadcaster broadcaster;

        /// <summary>
        /// Built from the broadcaster's controller, and used here only to find the local data
        /// directory and to delete files.
        /// </summary>
        private readonly FileManager fileManager;

        /// <summary>
        /// Reads the ApplicationManager.Instance directories at construction, so they must be set
        /// up before a helper is created.
        /// </summary>
        public VehicleCheckHelper(IBroadcaster broadcaster)
        {
            this.broadcaster = broadcaster;
            // Setup File Manager
            this.fileManager = new FileManager(broadcaster.BroadcastController, ApplicationManager.Instance.GetFileDataDirectory(), ApplicationManager.Instance.GetWorkingDirectory());
        }

        /// <summary>
        /// Returns each stored check whose file name contains "&lt;vehicleId&gt;_&lt;username&gt;",
        /// newest file first by creation time. Files whose load yields blank text are skipped.
        /// </summary>
        public IList<VehicleCheckEntity> LoadPersistedChecks()
        {
            IList<VehicleCheckEntity> vehicleChecks = new List<VehicleCheckEntity>();
            var fileSearchPattern = String.Empty;
            fileSearchPattern += (SYNOLIO.Mobile.Client.ApplicationManager.Instance.LoggedInVehicle.VehicleId).ToString("0") + "_";
            fileSearchPattern += SYNOLIO.Mobile.Client.ApplicationManager.Instance.LoggedInUsername;

            var fileExtension = "." + VehicleCheckFileExtension;
            string loadedJson = null;

            var localDataDir = new DirectoryInfo(this.fileManager.LocalData.GetLocalDataDirectoryPath());
            var files = localDataDir.GetFileSystemInfos().Where(f => f.Extension == fileExtension && f.Name.Contains(fileSearchPattern)).OrderByDescending(f => f.CreationTime).ToList();
            foreach (var file in files)
            {
                // The callback stores the loaded text in loadedJson, which the next line reads.
                this.broadcaster.Broadcast(new LoadDataMessage(file.Name, (string json) => loadedJson = json));
                if (!string.IsNullOrWhiteSpace(loadedJson))
                {
                    vehicleChecks.Add(this.DeserializeEntity(loadedJson));
                }
            }

            return vehicleChecks;
        }

        /// <summary>
        /// Loads the single file for this owner type, owner id and check type under the current
        /// vehicle and user. Returns null when nothing is loaded or the text is blank.
        /// </summary>
        public VehicleCheckEntity LoadCheck(VehicleCheckEntity.VehicleCheckOwner ownerType, Int32 ownerId, VehicleCheckEntity.VehicleCheckType checkType)
        {
            VehicleCheckEntity vehicleCheck = null;
            var filename = this.GetVehicleCheckFilename(ownerType, ownerId, checkType);
            string loadedJson = null;

            this.broadcaster.Broadcast(new LoadDataMessage(filename, (string json) => loadedJson = json));
            if (!string.IsNullOrWhiteSpace(loadedJson))
            {
                vehicleCheck = this.DeserializeEntity(loadedJson);
            }

            return vehicleCheck;
        }

        /// <summary>
        /// Returns the newest check file for the current vehicle and user, or null when there is
        /// none or its text is blank.
        /// </summary>
        public VehicleCheckEntity LoadLastCheck()
        {
            VehicleCheckEntity vehicleCheck = null;
            var localDataDir = new DirectoryInfo(this.fileManager.LocalData.GetLocalDataDirectoryPath());

            var fileSearchPattern = String.Empty;
            fileSearchPattern += (SYNOLIO.Mobile.Client.ApplicationManager.Instance.LoggedInVehicle.VehicleId).ToString("0") + "_";
            fileSearchPattern += SYNOLIO.Mobile.Client.ApplicationManager.Instance.LoggedInUsername;
            var fileExtension = "." + VehicleCheckFileExtension;
            // Anchoring on "_" + pattern + extension means vehicle 7 with user driver1 matches
            // "..._7_driver1.vehiclecheck" but not "..._17_driver1.vehiclecheck", and user r1 does
            // not match driver1's files.
            var latestFile = localDataDir.GetFileSystemInfos().Where(f => f.Extension == fileExtension && f.Name.EndsWith("_" + fileSearchPattern + fileExtension)).OrderByDescending(f => f.CreationTime).FirstOrDefault();
            if (latestFile != null && !string.IsNullOrEmpty(latestFile.Name))
            {
                string loadedJson = null;
                this.broadcaster.Broadcast(new LoadDataMessage(latestFile.Name, (string json) => loadedJson = json));
                if (!string.IsNullOrWhiteSpace(loadedJson))
                {
                    vehicleCheck = this.DeserializeEntity(loadedJson);
                }
            }
            return vehicleCheck;
        }

        /// <summary>
        /// Reads "&lt;prefix&gt;Photo_0.vehiclecheckimage", then "Photo_1" and so on, stopping at
        /// the first index whose load returns null, so any gap ends the list. OwnerId.Value throws
        /// if the check has no owner id.
        /// </summary>
        public IList<ImageFile> LoadCheckImages(VehicleCheckEntity vehicleCheck)
        {
            IList<ImageFile> photos = new List<ImageFile>();

            var filename = this.GetVehicleCheckFilename(vehicleCheck.CheckOwner, vehicleCheck.OwnerId.Value, vehicleCheck.CheckType);
            // Turns "Run_12_Pre_7_driver1.vehiclecheck" into the prefix "Run_12_Pre_7_driver1_",
            // the same prefix SaveCheck hands to TransferPictures.
            filename = filename.Replace("." + VehicleCheckFileExtension, "_");
            string loadedJson = null;

            var id = 0;
            while (id >= 0)
            {
                loadedJson = null;
                // A fresh PhotoFile only serves to make GetCheckImageFileName choose the "Photo_"
                // prefix, so images saved under other prefixes are not loaded here.
                var photoFilename = filename + this.GetCheckImageFileName(new PhotoFile(), id);
                this.broadcaster.Broadcast(new LoadDataMessage(photoFilename, (string json) => loadedJson = json));
                if (loadedJson != null)
                {
                    var pictureEntity = this.DeserializePictureEntity(loadedJson);
                    pictureEntity.PictureId = id;
                    // The ImageFile takes the check's VehicleCheckId as its owner id, not the
                    // OwnerId stored in the picture JSON.
                    photos.Add(new ImageFile(pictureEntity.OwnerTypeName, vehicleCheck.VehicleCheckId, id, pictureEntity.ImageContent));
                    id++;
                }
                else
                {
                    // Setting id to -1 ends the loop.
                    id = -1;
                }
            }

            return photos;
        }

        /// <summary>
        /// Persists the check, and inside the save callback adds picture entities, forwards the
        /// entity and then calls callback. check.OwnerId must have a value.
        /// </summary>
        public void SaveCheck(VehicleCheckEntity check, IController owner, Action callback)
        {
            // SafetyCheck becomes true only when no item is incomplete, which includes an empty
            // Checks list.
            check.SafetyCheck = !check.Checks.Any(c => !c.IsCompleted);

            var filename = this.GetVehicleCheckFilename(check.CheckOwner, check.OwnerId.Value, check.CheckType);
            this.broadcaster.Broadcast(new SaveDataMessage(filename, this.SerializeEntity(check), () =>
            {
                // The captured filename is rewritten to the image prefix, e.g.
                // "Run_12_Pre_7_driver1_".
                filename = filename.Replace("." + VehicleCheckFileExtension, "_");
                this.TransferPictures(check, filename, () =>
                {
                    // The signature is taken from the entity rather than loaded from file.
                    if (check.Signature != null && check.Signature.Length > 0)
                    {
                        // The signature is added only when TransferPictures produced no
                        // DriverSignature picture, so the entity never gets two of them this way.
                        if (!check.Pictures.Any(p => p.PictureType == PictureTypeEnum.DriverSignature))
                        {
                            check.Pictures.Add(this.CreateSignaturePicture(check, filename));
                        }
                    }

                    // The JSON file was serialized before this point, so it still holds the
                    // signature that DeserializeEntity reads back; only the entity passed on here
                    // loses it.
                    check.Signature = null;
                    this.broadcaster.Broadcast(new SaveEntityMessage<VehicleCheckEntity>(check));

                    // The outbound send runs on the thread pool, so callback below can run before
                    // that message has been broadcast.
                    Task.Run(() =>
                    {
                        this.broadcaster.Broadcast(new SendImmediateOutboundRequestMessage<VehicleCheckEntity>(check, owner));
                    });

                    callback();
                });
            }));

            // Runs as soon as the save broadcast returns, without waiting for the save callback.
            this.DeleteChecks();
        }

        /// <summary>
        /// Keeps the newest PersistentVehicleChecks check files for the current vehicle and user,
        /// and deletes the rest along with their photo files. A setting of zero or less keeps
        /// everything. For example, a setting of 3 with five files deletes indices 3 and 4 of the
        /// newest-first list.
        /// </summary>
        private void DeleteChecks()
        {
            if (GarvoTraConfigurationCollection.Instance.PersistentVehicleChecks > 0)
            {
                var localDataDir = new DirectoryInfo(this.fileManager.LocalData.GetLocalDataDirectoryPath());
                var fileSearchPattern = String.Empty;
                fileSearchPattern += (SYNOLIO.Mobile.Client.ApplicationManager.Instance.LoggedInVehicle.VehicleId).ToString("0") + "_";
                fileSearchPattern += SYNOLIO.Mobile.Client.ApplicationManager.Instance.LoggedInUsername;
                var fileExtension = "." + VehicleCheckFileExtension;
                var VehicleCheckFiles = localDataDir.GetFileSystemInfos().Where(f => f.Extension == fileExtension && f.Name.EndsWith("_" + fileSearchPattern + fileExtension)).OrderByDescending(f => f.CreationTime).ToList();

                if (VehicleCheckFiles.Count > GarvoTraConfigurationCollection.Instance.PersistentVehicleChecks)
                {
                    for (var i = GarvoTraConfigurationCollection.Instance.PersistentVehicleChecks ; i < VehicleCheckFiles.Count() ; i++)
                    {
                        // From "Run_12_Pre_7_driver1.vehiclecheck" this gives
                        // "Run_12_Pre_7_driver1_Photo_", so only image files with the Photo_
                        // prefix for that check match.
                        string search = VehicleCheckFiles[i].Name.Replace(fileExtension, "_Photo_");
                        foreach (var f in localDataDir.GetFileSystemInfos().Where(f => f.Extension == "." + ImageFileExtension && f.Name.StartsWith(search)).ToList())
                        {
                            this.fileManager.LocalData.Delete(f.Name);
                        }

                        // Photo files are deleted first, then the check file itself.
                        this.fileManager.LocalData.Delete(VehicleCheckFiles[i].Name);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the entity field by field from a JObject, and returns null when the JSON parses
        /// to null. Every property read below must be present, because a missing one gives a null
        /// token and calling ToObject on it throws. Pictures and GUID are not read.
        /// </summary>
        private VehicleCheckEntity DeserializeEntity(String json)
        {
            var results = JsonConvert.DeserializeObject<JObject>(json);

            VehicleCheckEntity entity = null;
            if (results != null)
            {
                entity = new VehicleCheckEntity
                {
                    VehicleCheckId = results["VehicleCheckId"].ToObject<Int32>(),
                    Mileage = results["Mileage"].ToObject<Int32>(),
                    NumberOfCrew = results["NumberOfCrew"].ToObject<Int32>(),
                    AdditionalCrew = results["AdditionalCrew"].ToObject<Int32>(),
                    TicketNumber = results["TicketNumber"].ToObject<String>(),
                    Notes = results["Notes"].ToObject<String>(),
                    DriverSysUserId = results["DriverSysUserId"].ToObject<Int32>(),
                    Timestamp = results["Timestamp"].ToObject<DateTime>(),
                    VehicleId = results["VehicleId"].ToObject<Int32>(),
                    OwnerId = results["OwnerId"].ToObject<Int32?>(),
                    DriverName = results["DriverName"].ToObject<String>(),
                    VehicleCode = results["VehicleCode"].ToObject<String>(),
                    SafetyCheck = results["SafetyCheck"].ToObject<Boolean>(),
                    Crew = results["Crew"].ToObject<List<VehicleCheckCrewMemberEntity>>(),
                    Checks = results["Checks"].ToObject<List<VehicleCheckVehicleSafetyCheckEntity>>()
                };
                var checkTypeId = results["CheckType"].ToObject<Int32>();
                // The stored number is mapped explicitly, and any value other than 1, 2 or 3 becomes
                // Unknown.
                if (checkTypeId == 1)
                {
                    entity.CheckType = VehicleCheckEntity.VehicleCheckType.Pre;
                }
                else if (checkTypeId == 2)
                {
                    entity.CheckType = VehicleCheckEntity.VehicleCheckType.Post;
                }
                else if (checkTypeId == 3)
                {
                    entity.CheckType = VehicleCheckEntity.VehicleCheckType.Operational;
                }
                else
                {
                    entity.CheckType = VehicleCheckEntity.VehicleCheckType.Unknown;
                }

                // CheckOwner is mapped the same way: 1 becomes Run, 2 becomes SiteInspection, and
                // anything else becomes Unknown.
                var ownerType = results["CheckOwner"].ToObject<Int32>();
                if (ownerType == 2)
                {
                    entity.CheckOwner = VehicleCheckEntity.VehicleCheckOwner.SiteInspection;
                }
                else if (ownerType == 1)
                {
                    entity.CheckOwner = VehicleCheckEntity.VehicleCheckOwner.Run;
                }
                else
                {
                    entity.CheckOwner = VehicleCheckEntity.VehicleCheckOwner.Unknown;
                }

                // Restores the signature bytes that SaveCheck's JSON file still contains.
                entity.Signature = results["Signature"].ToObject<Byte[]>();
            }

            return entity;
        }

        /// <summary>
        /// Reads a picture JSON as written by TransferPictures. PictureSource is not read, and
        /// every listed property must be present.
        /// </summary>
        private PictureEntity DeserializePictureEntity(String json)
        {
            var results = JsonConvert.DeserializeObject<JObject>(json);

            return new PictureEntity
            {
                PictureId = results["PictureId"].ToObject<Int32?>(),
                PictureType = results["PictureType"].ToObject<PictureTypeEnum>(),
                ImageContent = results["ImageContent"].ToObject<Byte[]>(),
                OwnerTypeName = results["OwnerTypeName"].ToObject<String>(),
                OwnerId = results["OwnerId"].ToObject<Int32?>(),
                OwnerGUID = results["OwnerGUID"].ToObject<Guid?>(),
                Filename = results["Filename"].ToObject<String>(),
            };
        }

        /// <summary>
        /// Builds
        /// "&lt;owner&gt;_&lt;ownerId&gt;_&lt;checkType&gt;_&lt;vehicleId&gt;_&lt;username&gt;.vehiclecheck";
        /// owner Run, id 12, type Pre, vehicle 7 and user driver1 give
        /// "Run_12_Pre_7_driver1.vehiclecheck". The trailing "_&lt;vehicleId&gt;_&lt;username&gt;"
        /// part is what the directory searches match on.
        /// </summary>
        private String GetVehicleCheckFilename(VehicleCheckEntity.VehicleCheckOwner ownerType, Int32 ownerId, VehicleCheckEntity.VehicleCheckType checkType)
        {
            var filename = string.Empty;
            filename += ownerType.ToString() + "_";
            filename += ownerId.ToString() + "_";
            filename += checkType.ToString() + "_";
            filename += SYNOLIO.Mobile.Client.ApplicationManager.Instance.LoggedInVehicle.VehicleId.ToString("0") + "_";
            filename += SYNOLIO.Mobile.Client.ApplicationManager.Instance.LoggedInUsername;
            filename += "." + VehicleCheckFileExtension;
            return filename;
        }


        /// <summary>
        /// Returns "Photo_&lt;id&gt;.vehiclecheckimage" or
        /// "DriverSignature_&lt;id&gt;.vehiclecheckimage", or just "&lt;id&gt;.vehiclecheckimage"
        /// when the image is neither kind. The caller prepends the check prefix.
        /// </summary>
        private String GetCheckImageFileName(ImageFile image, Int32 id)
        {
            var filenameId = "";
            if (PhotoFile.IsPhotoFile(image))
            {
                filenameId += "Photo_";
            }
            else if (DriverSignatureFile.IsDriverSignatureFile(image))
            {
                filenameId += "DriverSignature_";
            }
            filenameId += id.ToString() + "." + ImageFileExtension;

            return filenameId;
        }

        /// <summary>
        /// Wraps the entity's Signature bytes in a picture entity. It is only added to Pictures and
        /// is not written to a file here. With prefix "Run_12_Pre_7_driver1_" its name is that
        /// prefix followed by "_DriverSignature_-1." and SignatureFile.EXTENSION.
        /// </summary>
        private PictureEntity CreateSignaturePicture(VehicleCheckEntity vehicleCheck, String fileName)
        {
            return new PictureEntity
            {
                Filename = $"{fileName}_DriverSignature_-1.{SignatureFile.EXTENSION}",
                OwnerTypeName = nameof(VehicleCheckEntity),
                OwnerId = vehicleCheck.VehicleCheckId,
                ImageContent = vehicleCheck.Signature,
                PictureType = PictureTypeEnum.DriverSignature,
                PictureSource = PictureSourceEnum.DriverSignature,
                OwnerGUID = vehicleCheck.GUID,
            };
        }

        private String SerializeEntity(VehicleCheckEntity entity)
        {
            return JsonConvert.SerializeObject(entity);
        }

        private String SerializePictureEntity(PictureEntity entity)
        {
            return JsonConvert.SerializeObject(entity);
        }

        /// <summary>
        /// Requests all image files owned by the entity's type name and id, and turns each into a
        /// PictureEntity that is added to entity.Pictures and saved as JSON under the check prefix.
        /// The index counts every image in order, so photo, signature, photo become Photo_0,
        /// DriverSignature_1, Photo_2. callback runs after the loop, including when images is null.
        /// </summary>
        private void TransferPictures(VehicleCheckEntity entity, String fileName, Action callback)
        {
            this.broadcaster.Broadcast(
                new LoadFileMessage<ImageFile>(
                    new ImageFile(entity.GetType().Name, entity.GetId()),
                    (IList<ImageFile> images) =>
                    {
                        if (images != null)
                        {
                            var photoId = 0;
                            foreach (var image in images)
                            {
                                var pictureEntity = new PictureEntity
                                {
                                    Filename = fileName + this.GetCheckImageFileName(image, photoId),
                                    OwnerTypeName = image.OwnerTypeName,
                                    OwnerId = image.OwnerId,
                                    ImageContent = image.Content,
                                    OwnerGUID = entity.GUID,
                                };
                                if (PhotoFile.IsPhotoFile(image))
                                {
                                    pictureEntity.PictureType = PictureTypeEnum.Photo;
                                }
                                else if (DriverSignatureFile.IsDriverSignatureFile(image))
                                {
                                    pictureEntity.PictureType = PictureTypeEnum.DriverSignature;
                                    pictureEntity.PictureSource = PictureSourceEnum.DriverSignature;
                                }

                                entity.Pictures.Add(pictureEntity);
                                // Saved without a completion callback, so callback does not wait
                                // for these writes.
                                this.broadcaster.Broadcast(new SaveDataMessage(pictureEntity.Filename, this.SerializePictureEntity(pictureEntity)));
                                photoId++;
                            }
                        }

                        if (callback != null)
                        {
                            callback();
                        }
                    }, true));
        }
    }
}
