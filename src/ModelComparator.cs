/*
 * Compares an old and a new VwConfiguration and lists what must be created, modified or deleted to
 * move from the old one to the new one. Either constructor fills the two models: one takes a
 * registry string plus an already parsed VWRegistry, the other takes two XML strings.
 * CompareModels then checks the device settings and passes the video inputs to
 * CompareVideoInputLists, which calls CompareVideoInputs, NewVideoInput or DeleteVideoInput. All
 * of them write to one shared flat list of strings, read in triples of manager name, item name and
 * action. Several model lists are sorted in place along the way, so comparing also reorders the
 * models themselves.
 */
using UltraViewEVP.Configuration.Registry;
using UltraViewEVP.Vos;
using System.Collections.Generic;
using System.Linq;

namespace UltraViewEVP.Configuration
{
    /// <summary>
    /// Each instance holds one old/new pair for its whole lifetime. Nothing in the class replaces
    /// the models after construction, so every call to CompareModels compares that same pair.
    /// </summary>
    public class ModelComparator
    {
        /// <summary>
        /// Starts as an empty VwConfiguration so that a null constructor argument still leaves an
        /// object for CompareModels to read, rather than a null reference.
        /// </summary>
        private VwConfiguration newModel = new VwConfiguration();
        /// <summary>
        /// The model being replaced. It is filled the same way as newModel and stays as the
        /// undeserialized default when its constructor argument is null.
        /// </summary>
        private VwConfiguration oldModel = new VwConfiguration();

        /// <summary>
        /// Written with ToString as the third element of every triple, so the member names
        /// themselves are the action text in the list. MODIFY or NEW with an empty manager and an
        /// empty item stands for a whole-configuration change.
        /// </summary>
        public enum ActionNames
        {
            UNDEFINED,
            NEW,
            MODIFY,
            DELETE,
            REHASH
        };

        /// <summary>
        /// Written with ToString as the first element of each triple. In this class ALM tags disk
        /// space, DIM digital inputs, ROM digital outputs, CPM serial ports, CM PTZ cameras, AM a
        /// camera and its streams, VPM video processors and SM storages.
        /// </summary>
        public enum ManagerNames
        {
            AM,
            AAM,
            MM,
            AOM,
            SM,
            DSM,
            ASM,
            VPSM,
            ALM,
            EM,
            RTSP,
            NIM,
            DIM,
            ROM,
            CPM,
            CM,
            GM,
            PSM,
            VPM,
            DPM,
            LOG,
        };

        /// <summary>
        /// Base constructor. Receives a string registry that contains a new version of the values in the registry and a VWRegistry that contains the old values.
        /// </summary>
        /// <param name="newRegistry">String that contains the new configuration.</param>
        /// <param name="oldRegistry">VWRegistry object containing the old configuration.</param>
        public ModelComparator(string newRegistry, VWRegistry oldRegistry)
        {
            // A null string skips parsing entirely and keeps the empty default model in place.
            if (newRegistry != null)
            {
                // The registry text is parsed into a VWRegistry, and only its Root is handed to
                // the model.
                VWRegistry registry = new VWRegistry(newRegistry);
                newModel.DeserializeRegistry(registry.Root);
            }
            // The old registry is already parsed, so it is used as given and only its Root is
            // read.
            if (oldRegistry != null)
            {
                VWRegistry registry = oldRegistry;
                oldModel.DeserializeRegistry(registry.Root);
            }
        }

        /// <summary>
        /// Builds both models from XML. Each non-null string goes through Xml2Reg to become a
        /// VWRegistry, and its Root is deserialized as in the other constructor. A null string
        /// leaves that side as the empty default model.
        /// </summary>
        public ModelComparator(string newXml, string oldXml)
        {            
            if (newXml != null)
            {
                VWRegistry registry = new Xml2Reg(newXml).GetConfiguration();
                newModel.DeserializeRegistry(registry.Root);
            }
            if (oldXml != null)
            {
                VWRegistry registry = new Xml2Reg(oldXml).GetConfiguration();
                oldModel.DeserializeRegistry(registry.Root);
            }            
        }

        /// <summary>
        /// Compare the Old VW Configuration (in oldModel) with the New VW Configuration (in newModel)
        /// </summary>
        /// <returns>List containing the list of changes needed to migrate from one configuration to the other</returns>
        public List<string> CompareModels()
        {
            // Each change takes three consecutive strings (manager, item, action), so readers must
            // step through the list in threes. A change that needs the whole configuration
            // reapplied is written as two empty strings followed by the action.
            List<string> restartList = new List<string>();
            // These locals point to the same objects as the fields and are not copies. The Sort
            // calls below therefore reorder the models' own lists.
            VwConfiguration cNewModel = newModel;
            VwConfiguration cOldModel = oldModel;
            // Set once a whole-configuration triple has been added. After that, the Network, disk
            // space, digital I/O, serial port and video input comparisons are skipped.
            bool allSet = false;
            // Everything below depends on VwConfiguration's != operator. When it reports no
            // difference, the method returns an empty list.
            if (cNewModel != cOldModel)
            {
                // Very first: compare general constants
                if (cNewModel.ConfigurationToolVersion != cOldModel.ConfigurationToolVersion)
                {
                    // A change in tool version ends the comparison with a single global triple:
                    // "", "", "MODIFY".
                    restartList.Add(string.Empty);
                    restartList.Add(string.Empty);
                    restartList.Add(ActionNames.MODIFY.ToString());
                    allSet = true;
                }
                if (!allSet)
                {
                    // Per-item comparison needs a Device on both sides. If either one is null, the
                    // else branch further down reports a single global NEW instead.
                    if (cNewModel.Device != null && cOldModel.Device != null)
                    {
                        // Already in device section, compare if any general is differente
                        if (cNewModel.Device != cOldModel.Device)
                        {
                            // ConfigurationTools causes a global MODIFY in three cases: both lists
                            // exist but differ after sorting, only the new list exists, or only
                            // the old list exists. Both null counts as no change.
                            if (cNewModel.Device.ConfigurationTools != null)
                            {
                                if (cOldModel.Device.ConfigurationTools != null)
                                {
                                    // If both are null so we're fine, if not: Compare
                                    cNewModel.Device.ConfigurationTools.Sort();
                                    // Sorting both lists first makes SequenceEqual ignore order,
                                    // so the same tools listed in another order do not cause a
                                    // restart. This needs a comparable element type and reorders
                                    // the stored lists.
                                    cOldModel.Device.ConfigurationTools.Sort();

                                    if (!cNewModel.Device.ConfigurationTools.SequenceEqual(cOldModel.Device.ConfigurationTools))
                                    {
                                        restartList.Add(string.Empty);
                                        restartList.Add(string.Empty);
                                        restartList.Add(ActionNames.MODIFY.ToString());
                                        allSet = true;
                                    }
                                }
                                else
                                {
                                    //If New ConfigurationTools are not null, but Old are: Restart
                                    restartList.Add(string.Empty);
                                    restartList.Add(string.Empty);
                                    restartList.Add(ActionNames.MODIFY.ToString());
                                    allSet = true;
                                }
                            }
                            else if (cOldModel.Device.ConfigurationTools != null)
                            {
                                //If Old ConfigurationTools are not null, but News are: Restart
                                restartList.Add(string.Empty);
                                restartList.Add(string.Empty);
                                restartList.Add(ActionNames.MODIFY.ToString());
                                allSet = true;
                            }

                            // This check runs even when ConfigurationTools has already set allSet,
                            // so each condition can add its own global MODIFY triple.
                            if (cNewModel.Device.General != cOldModel.Device.General)
                            {
                                restartList.Add(string.Empty);
                                restartList.Add(string.Empty);
                                restartList.Add(ActionNames.MODIFY.ToString());
                                allSet = true;
                            }
                            // From here on, any global MODIFY added above skips all remaining
                            // device sections. Reaching this point also means the General
                            // comparison found no difference.
                            if (!allSet)
                            {
                                // A Network difference is treated as a whole-configuration change,
                                // not as a per-item one.
                                if (cNewModel.Device.Network != cOldModel.Device.Network)
                                {
                                    restartList.Add(string.Empty);
                                    restartList.Add(string.Empty);
                                    restartList.Add(ActionNames.MODIFY.ToString());
                                    allSet = true;
                                }
                                if (!allSet)
                                {
                                    // Disk space is a single object, reported under ALM by its
                                    // Name. It gives MODIFY when both exist and differ, NEW when
                                    // only the new model has one, and DELETE, named from the old
                                    // model, when only the old model has one.
                                    if (cNewModel.Device.DiskSpace != null)
                                    {
                                        if (cOldModel.Device.DiskSpace != null)
                                        {
                                            if (cNewModel.Device.DiskSpace != cOldModel.Device.DiskSpace)
                                            {
                                                restartList.Add(ManagerNames.ALM.ToString());
                                                restartList.Add(cNewModel.Device.DiskSpace.Name);
                                                restartList.Add(ActionNames.MODIFY.ToString());

                                                if(cNewModel.Device.DiskSpace.Storages != null && cOldModel.Device.DiskSpace.Storages != null)
                                                {
                                                    cNewModel.Device.DiskSpace.Storages.Sort();
                                                    cOldModel.Device.DiskSpace.Storages.Sort();

                                                    if(cNewModel.Device.DiskSpace.Storages.SequenceEqual(cOldModel.Device.DiskSpace.Storages))
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            restartList.Add(ManagerNames.ALM.ToString());
                                            restartList.Add(cNewModel.Device.DiskSpace.Name);
                                            restartList.Add(ActionNames.NEW.ToString());   
                                        }
                                    }
                                    else if (cOldModel.Device.DiskSpace != null)
                                    {
                                        restartList.Add(ManagerNames.ALM.ToString());
                                        restartList.Add(cOldModel.Device.DiskSpace.Name);
                                        restartList.Add(ActionNames.DELETE.ToString());       
                                    }
                                    #region Compare DigitalInputs
                                    // Digital inputs are matched by Name, not by position. Sorting
                                    // first lets SequenceEqual skip all per-item work when both
                                    // sets hold equal items in any order.
                                    if (cNewModel.Device.DigitalInputs != null)
                                    {
                                        if (cOldModel.Device.DigitalInputs != null)
                                        {
                                            cNewModel.Device.DigitalInputs.Sort();
                                            cOldModel.Device.DigitalInputs.Sort();
                                            if (!cNewModel.Device.DigitalInputs.SequenceEqual(cOldModel.Device.DigitalInputs))
                                            {
                                                // Records whether the current item has a same-named
                                                // partner in the other list. It is reset for every
                                                // outer item.
                                                bool foundEquals;

                                                // Check if any digital input has been deleted or changed
                                                foreach (DigitalInput di in cOldModel.Device.DigitalInputs)
                                                {
                                                    foundEquals = false;
                                                    // Every same-named new input is checked, so
                                                    // duplicate names in the new list can produce more
                                                    // than one MODIFY for one old input.
                                                    foreach (DigitalInput di2 in cNewModel.Device.DigitalInputs)
                                                    {
                                                        if (di.Name == di2.Name)
                                                        {
                                                            foundEquals = true;
                                                            // Same Name but unequal by DigitalInput's != means
                                                            // the input changed, which gives DIM, name, MODIFY.
                                                            if (di2 != di)
                                                            {
                                                                restartList.Add(ManagerNames.DIM.ToString());
                                                                restartList.Add(di.Name);
                                                                restartList.Add(ActionNames.MODIFY.ToString());
                                                            }
                                                        }
                                                    }
                                                    // No same-named input exists in the new list, so the
                                                    // old input was removed. Example: old {A, B} and new
                                                    // {A, C} give DELETE for B here and NEW for C in the
                                                    // next loop.
                                                    if (!foundEquals)
                                                    {
                                                        restartList.Add(ManagerNames.DIM.ToString());
                                                        restartList.Add(di.Name);
                                                        restartList.Add(ActionNames.DELETE.ToString());
                                                    }
                                                }
                                                // Then check if any new digital input has been created
                                                foreach (DigitalInput di2 in cNewModel.Device.DigitalInputs)
                                                {
                                                    foundEquals = false;
                                                    foreach (DigitalInput di in cOldModel.Device.DigitalInputs)
                                                    {
                                                        if (di.Name == di2.Name)
                                                        {
                                                            foundEquals = true;
                                                        }
                                                    }
                                                    // Only presence matters in this pass, because
                                                    // changed inputs were already reported from the old
                                                    // side.
                                                    if (!foundEquals)
                                                    {
                                                        restartList.Add(ManagerNames.DIM.ToString());
                                                        restartList.Add(di2.Name);
                                                        restartList.Add(ActionNames.NEW.ToString());
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // There are not old digital inputs
                                            foreach (DigitalInput di2 in cNewModel.Device.DigitalInputs)
                                            {
                                                // With no old list, every new input is reported as
                                                // NEW. An empty new list adds nothing.
                                                restartList.Add(ManagerNames.DIM.ToString());
                                                restartList.Add(di2.Name);
                                                restartList.Add(ActionNames.NEW.ToString());
                                            }
                                        }
                                    }
                                    else if (cOldModel.Device.DigitalInputs != null)
                                    {
                                        // There are not new digital inputs
                                        foreach (DigitalInput di in cOldModel.Device.DigitalInputs)
                                        {
                                            // With no new list, every old input is reported as
                                            // DELETE.
                                            restartList.Add(ManagerNames.DIM.ToString());
                                            restartList.Add(di.Name);
                                            restartList.Add(ActionNames.DELETE.ToString());
                                        }
                                    }
                                    #endregion
                                    #region Compare DigitalOutputs
                                    // Digital outputs follow the same rules as digital inputs:
                                    // they are matched by Name and reported under ROM instead of
                                    // DIM.
                                    if (cNewModel.Device.DigitalOutputs != null)
                                    {
                                        if (cOldModel.Device.DigitalOutputs != null)
                                        {
                                            cNewModel.Device.DigitalOutputs.Sort();
                                            cOldModel.Device.DigitalOutputs.Sort();
                                            if (!cNewModel.Device.DigitalOutputs.SequenceEqual(cOldModel.Device.DigitalOutputs))
                                            {
                                                bool foundEquals;

                                                // Check if any digital output has been deleted or changed
                                                foreach (DigitalOutput dout in cOldModel.Device.DigitalOutputs)
                                                {
                                                    foundEquals = false;
                                                    foreach (DigitalOutput dout2 in cNewModel.Device.DigitalOutputs)
                                                    {
                                                        if (dout.Name == dout2.Name)
                                                        {
                                                            foundEquals = true;
                                                            // Same Name with different content gives ROM MODIFY
                                                            // for that output.
                                                            if (dout2 != dout)
                                                            {
                                                                restartList.Add(ManagerNames.ROM.ToString());
                                                                restartList.Add(dout.Name);
                                                                restartList.Add(ActionNames.MODIFY.ToString());
                                                            }
                                                        }
                                                    }
                                                    if (!foundEquals)
                                                    {
                                                        restartList.Add(ManagerNames.ROM.ToString());
                                                        restartList.Add(dout.Name);
                                                        restartList.Add(ActionNames.DELETE.ToString());
                                                    }
                                                }
                                                // Then check if any new digital output has been created
                                                foreach (DigitalOutput dout2 in cNewModel.Device.DigitalOutputs)
                                                {
                                                    foundEquals = false;
                                                    foreach (DigitalOutput dout in cOldModel.Device.DigitalOutputs)
                                                    {
                                                        if (dout.Name == dout2.Name)
                                                        {
                                                            foundEquals = true;
                                                        }
                                                    }
                                                    if (!foundEquals)
                                                    {
                                                        // A new output whose Name is missing from the old
                                                        // list gives ROM NEW.
                                                        restartList.Add(ManagerNames.ROM.ToString());
                                                        restartList.Add(dout2.Name);
                                                        restartList.Add(ActionNames.NEW.ToString());
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // There are not old digital outputs
                                            foreach (DigitalOutput dout2 in cNewModel.Device.DigitalOutputs)
                                            {
                                                // With no old output list, every new output is
                                                // created.
                                                restartList.Add(ManagerNames.ROM.ToString());
                                                restartList.Add(dout2.Name);
                                                restartList.Add(ActionNames.NEW.ToString());
                                            }
                                        }
                                    }
                                    else if (cOldModel.Device.DigitalOutputs != null)
                                    {
                                        // There are not new digital outputs
                                        foreach (DigitalOutput dout in cOldModel.Device.DigitalOutputs)
                                        {
                                            // With no new output list, every old output is
                                            // deleted.
                                            restartList.Add(ManagerNames.ROM.ToString());
                                            restartList.Add(dout.Name);
                                            restartList.Add(ActionNames.DELETE.ToString());
                                        }
                                    }
                                    #endregion
                                    #region Compare SerialPorts
                                    // Serial ports are named by a key made of the device's
                                    // General.Name, an underscore and the port Index. For
                                    // General.Name "X" and Index 2 the key is "X_2".
                                    if (cNewModel.Device.SerialPorts != null)
                                    {
                                        if (cOldModel.Device.SerialPorts != null)
                                        {
                                            cNewModel.Device.SerialPorts.Sort();
                                            cOldModel.Device.SerialPorts.Sort();
                                            if (!cNewModel.Device.SerialPorts.SequenceEqual(cOldModel.Device.SerialPorts))
                                            {
                                                bool foundEquals;
                                                // oldKey uses the old device's General.Name and
                                                // newKey uses the new device's. This code only runs
                                                // after the General check found no difference.
                                                string oldKey, newKey;

                                                // Check if any serial port has been deleted or changed
                                                foreach (SerialPort sp in cOldModel.Device.SerialPorts)
                                                {
                                                    foundEquals = false;
                                                    // Built before the inner loop, so each old port is
                                                    // keyed only once.
                                                    oldKey = cOldModel.Device.General.Name + "_" + sp.Index.ToString();
                                                    foreach (SerialPort sp2 in cNewModel.Device.SerialPorts)
                                                    {
                                                        newKey = cNewModel.Device.General.Name + "_" + sp2.Index.ToString();
                                                        if (newKey == oldKey)
                                                        {
                                                            foundEquals = true;
                                                            // The port changed in place. This adds CPM MODIFY
                                                            // with the key, and then every new-model camera
                                                            // whose PTZ controller uses this port's Index is
                                                            // reported as well.
                                                            if (sp2 != sp)
                                                            {
                                                                restartList.Add(ManagerNames.CPM.ToString());
                                                                restartList.Add(oldKey);
                                                                restartList.Add(ActionNames.MODIFY.ToString());

                                                                #region PTZ
                                                                // Goes through the new model's video inputs. Each
                                                                // camera whose PtzController is on this port gets a
                                                                // CM MODIFY named "PTZCAMERA-" plus the controller's
                                                                // Index, for example "PTZCAMERA-3".
                                                                if (cNewModel.VideoInputs != null)
                                                                {
                                                                    foreach (VideoInput vi2 in cNewModel.VideoInputs)
                                                                    {
                                                                        if (vi2.PtzController != null)
                                                                        {
                                                                            // The cast expects each PtzController here to be a
                                                                            // PtzControl. Any other type throws
                                                                            // InvalidCastException.
                                                                            PtzControl ptz2 = (PtzControl)vi2.PtzController;
                                                                            if (ptz2.SerialPortIndex == sp2.Index)
                                                                            {
                                                                                restartList.Add(ManagerNames.CM.ToString());
                                                                                restartList.Add("PTZCAMERA-" + ptz2.Index);
                                                                                restartList.Add(ActionNames.MODIFY.ToString());
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                #endregion
                                                            }
                                                        }
                                                    }
                                                    // An old port with no matching key gives CPM DELETE.
                                                    // Cameras in the new model that still point at this
                                                    // port Index get a CM MODIFY.
                                                    if (!foundEquals)
                                                    {
                                                        restartList.Add(ManagerNames.CPM.ToString());
                                                        restartList.Add(oldKey);
                                                        restartList.Add(ActionNames.DELETE.ToString());

                                                        #region PTZ
                                                        if (cNewModel.VideoInputs != null)
                                                        {
                                                            foreach (VideoInput vi2 in cNewModel.VideoInputs)
                                                            {
                                                                if (vi2.PtzController != null)
                                                                {
                                                                    PtzControl ptz2 = (PtzControl)vi2.PtzController;
                                                                    // Compared with the old port's Index, because no new
                                                                    // port has this key.
                                                                    if (ptz2.SerialPortIndex == sp.Index)
                                                                    {
                                                                        restartList.Add(ManagerNames.CM.ToString());
                                                                        restartList.Add("PTZCAMERA-" + ptz2.Index);
                                                                        restartList.Add(ActionNames.MODIFY.ToString());
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        #endregion
                                                    }
                                                }
                                                // Then check if any new serial port has been created
                                                foreach (SerialPort sp2 in cNewModel.Device.SerialPorts)
                                                {
                                                    foundEquals = false;
                                                    newKey = cNewModel.Device.General.Name + "_" + sp2.Index.ToString();
                                                    foreach (SerialPort sp in cOldModel.Device.SerialPorts)
                                                    {
                                                        // This pass matches by Index alone, not by the full
                                                        // key used in the first pass.
                                                        if (sp2.Index == sp.Index)
                                                        {
                                                            foundEquals = true;
                                                        }
                                                    }
                                                    // A port that exists only in the new model gives CPM
                                                    // NEW with its key. No PTZ entries are added for it.
                                                    if (!foundEquals)
                                                    {
                                                        restartList.Add(ManagerNames.CPM.ToString());
                                                        restartList.Add(newKey);
                                                        restartList.Add(ActionNames.NEW.ToString());
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // There are not old serial ports
                                            foreach (SerialPort sp2 in cNewModel.Device.SerialPorts)
                                            {
                                                // Without an old list, every new port is NEW, keyed
                                                // the same way as above.
                                                string newKey = cNewModel.Device.General.Name + "_" + sp2.Index.ToString();
                                                restartList.Add(ManagerNames.CPM.ToString());
                                                restartList.Add(newKey);
                                                restartList.Add(ActionNames.NEW.ToString());
                                            }
                                        }
                                    }
                                    else if (cOldModel.Device.SerialPorts != null)
                                    {
                                        // There are not new serial ports
                                        foreach (SerialPort sp in cOldModel.Device.SerialPorts)
                                        {
                                            // Without a new list, every old port is DELETE, keyed
                                            // with the old device's General.Name.
                                            string oldKey = cOldModel.Device.General.Name + "_" + sp.Index.ToString();
                                            restartList.Add(ManagerNames.CPM.ToString());
                                            restartList.Add(oldKey);
                                            restartList.Add(ActionNames.DELETE.ToString());
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                    else
                    {
                        // There is not old model, all is new
                        restartList.Add(string.Empty);
                        // Reached when either model lacks a Device, including when only the new
                        // model lacks it. The result is a single global NEW, and video inputs are
                        // not compared.
                        restartList.Add(string.Empty);
                        restartList.Add(ActionNames.NEW.ToString());
                        allSet = true;
                    }
                }
                if (!allSet)
                {
                    // Video inputs are compared only when no global triple was added. If the two
                    // Devices compared equal, the device sections are skipped but this step still
                    // runs.
                    CompareVideoInputLists(cOldModel.VideoInputs, cNewModel.VideoInputs, ref restartList);
                }
            }

            // The list is empty when the models compare equal.
            return restartList;
        }

        /// <summary>
        /// Only called for two inputs with the same Data.Name that compare unequal, so a name taken
        /// from either side refers to the same camera. Adds triples for processors, slave streams,
        /// the alternate stream, storages and PTZ. It inserts at the head of the list for the
        /// camera itself and at the camera's position for a removed PTZ controller. Only cameras
        /// whose Data.Address is "localhost" get AM triples for themselves and their streams; the
        /// other sections ignore the address.
        /// </summary>
        private void CompareVideoInputs(VideoInput oldVideoInput, VideoInput newVideoInput, ref List<string> restartList)
        {
            // The camera's own MODIFY goes at the head of the list, ahead of any device triples
            // already there. The three Insert(0) calls run in reverse order so the head reads AM,
            // name, MODIFY. Data.Address must not be null.
            if (oldVideoInput.Data.Address.Equals("localhost"))
            {
                restartList.Insert(0, ActionNames.MODIFY.ToString());
                restartList.Insert(0, oldVideoInput.Data.Name);
                restartList.Insert(0, ManagerNames.AM.ToString());
            }
            // Video processors only count while activity detection is enabled. Both enabled
            // compares the two lists, only old enabled deletes every old processor, only new
            // enabled creates every new one, and neither enabled adds nothing.
            if (oldVideoInput.Data.ActivityDetectionEnabled)
            {
                if (newVideoInput.Data.ActivityDetectionEnabled)
                {
                    // With detection on in both, a null new processor list adds nothing, even if
                    // the old input had processors.
                    if (newVideoInput.PrimaryStream.VideoProcessors != null)
                    {
                        if (oldVideoInput.PrimaryStream.VideoProcessors != null)
                        {
                            // found is inverted here: it starts true and is cleared when a Name
                            // matches, so true after the inner loop means no partner was found.
                            bool found;
                            foreach (VideoProcessor oldVp in oldVideoInput.PrimaryStream.VideoProcessors)
                            {
                                found = true;
                                foreach (VideoProcessor newVp in newVideoInput.PrimaryStream.VideoProcessors)
                                {
                                    if (oldVp.Name == newVp.Name)
                                    {
                                        found = false;
                                    }
                                }
                                // An old processor with no same-named new one gives VPM DELETE.
                                if (found)
                                {
                                    restartList.Add(ManagerNames.VPM.ToString());
                                    restartList.Add(oldVp.Name);
                                    restartList.Add(ActionNames.DELETE.ToString());
                                }
                            }
                            foreach (VideoProcessor newVp in newVideoInput.PrimaryStream.VideoProcessors)
                            {
                                found = true;
                                foreach (VideoProcessor oldVp in oldVideoInput.PrimaryStream.VideoProcessors)
                                {
                                    if (newVp.Name == oldVp.Name)
                                    {
                                        // Every processor present on both sides gets MODIFY
                                        // whether or not it changed, because there is no content
                                        // comparison here.
                                        restartList.Add(ManagerNames.VPM.ToString());
                                        restartList.Add(newVp.Name);
                                        restartList.Add(ActionNames.MODIFY.ToString());
                                        found = false;
                                    }
                                }
                                // A new processor with no same-named old one gives VPM NEW.
                                // Example: old {P1, P2} and new {P2, P3} give DELETE P1, MODIFY P2
                                // and NEW P3.
                                if (found)
                                {
                                    restartList.Add(ManagerNames.VPM.ToString());
                                    restartList.Add(newVp.Name);
                                    restartList.Add(ActionNames.NEW.ToString());
                                }
                            }
                        }
                        else
                        {
                            // The old list is null while detection stays on, so every new
                            // processor is NEW.
                            foreach (VideoProcessor newVp in newVideoInput.PrimaryStream.VideoProcessors)
                            {
                                restartList.Add(ManagerNames.VPM.ToString());
                                restartList.Add(newVp.Name);
                                restartList.Add(ActionNames.NEW.ToString());
                            }
                        }
                    }
                }
                else
                {
                    // Detection switched off: every old processor is deleted.
                    if (oldVideoInput.PrimaryStream.VideoProcessors != null)
                    {
                        foreach (VideoProcessor oldVp in oldVideoInput.PrimaryStream.VideoProcessors)
                        {
                            restartList.Add(ManagerNames.VPM.ToString());
                            restartList.Add(oldVp.Name);
                            restartList.Add(ActionNames.DELETE.ToString());
                        }
                    }
                }
            }
            else
            {
                // Detection switched on: every new processor is created. A null list adds nothing.
                if (newVideoInput.Data.ActivityDetectionEnabled)
                {
                    if (newVideoInput.PrimaryStream.VideoProcessors != null)
                    {
                        foreach (VideoProcessor newVp in newVideoInput.PrimaryStream.VideoProcessors)
                        {
                            restartList.Add(ManagerNames.VPM.ToString());
                            restartList.Add(newVp.Name);
                            restartList.Add(ActionNames.NEW.ToString());
                        }
                    }
                }
            }

            // Slave streams have no names of their own. They are matched by position and named
            // from the camera name, "-SLAVE-" and the 1-based position. A null list counts as
            // zero.
            int oldCount = 0;
            int newCount = 0;
            SlaveStream oldSlave;
            SlaveStream newSlave;
            if (oldVideoInput.PrimaryStream.SlaveStreams != null)
            {
                oldCount = oldVideoInput.PrimaryStream.SlaveStreams.Count;
            }
            if (newVideoInput.PrimaryStream.SlaveStreams != null)
            {
                newCount = newVideoInput.PrimaryStream.SlaveStreams.Count;
            }

            // Number of positions present on both sides, which is the smaller of the two counts.
            int totalComparisons = 0;

            bool oldHasMore;
            // oldHasMore is true when the old camera has more slave streams. In that case the
            // surplus old slots are deleted instead of new slots being created.
            if (oldCount > newCount)
            {
                totalComparisons = newCount;
                oldHasMore = true;
            }
            else
            {
                totalComparisons = oldCount;
                oldHasMore = false;
            }

            if (totalComparisons > 0)
            {
                // Compares only the shared positions. Example: old has 3 slaves and new has 1, so
                // totalComparisons is 1 and only position 0 is compared. The loop below then
                // deletes "-SLAVE-2" and "-SLAVE-3".
                for (int i = 0; i < totalComparisons; i++)
                {
                    oldSlave = oldVideoInput.PrimaryStream.SlaveStreams[i];
                    newSlave = newVideoInput.PrimaryStream.SlaveStreams[i];
                    if (oldSlave != newSlave)
                    {
                        // MODIFY and the surplus DELETE entries depend on the old camera's
                        // address. The NEW entries below depend on the new camera's address.
                        if (oldVideoInput.Data.Address.Equals("localhost"))
                        {
                            restartList.Add(ManagerNames.AM.ToString());
                            restartList.Add(oldVideoInput.Data.Name + "-SLAVE-" + (i + 1));
                            restartList.Add(ActionNames.MODIFY.ToString());
                        }
                    }
                }
            }

            // With equal counts neither branch runs, so only the shared positions above are
            // reported.
            if (oldHasMore)
            {
                for (int i = totalComparisons; i < oldCount; i++)
                {
                    if (oldVideoInput.Data.Address.Equals("localhost"))
                    {
                        restartList.Add(ManagerNames.AM.ToString());
                        restartList.Add(oldVideoInput.Data.Name + "-SLAVE-" + (i + 1));
                        restartList.Add(ActionNames.DELETE.ToString());
                    }
                }
            }
            else if (oldCount < newCount)
            {
                // Positions past the old count are new streams. Old 1 and new 3 add NEW for
                // "-SLAVE-2" and "-SLAVE-3".
                for (int i = totalComparisons; i < newCount; i++)
                {
                    if (newVideoInput.Data.Address.Equals("localhost"))
                    {
                        restartList.Add(ManagerNames.AM.ToString());
                        restartList.Add(newVideoInput.Data.Name + "-SLAVE-" + (i + 1));
                        restartList.Add(ActionNames.NEW.ToString());
                    }
                }
            }
            // When both inputs have an alternate stream, a difference adds AM MODIFY for "-ALT".
            // Its slave streams then follow the same position rules as above, with "-ALT-SLAVE-"
            // names. If the alternate streams compare equal, their slave streams are not examined.
            if (oldVideoInput.AlternateStream != null)
            {
                if (newVideoInput.AlternateStream != null)
                {
                    if (newVideoInput.AlternateStream != oldVideoInput.AlternateStream)
                    {
                        // Here the "-ALT" MODIFY follows the new camera's address, while the
                        // alternate slave MODIFY and DELETE entries below follow the old camera's
                        // address.
                        if (newVideoInput.Data.Address.Equals("localhost"))
                        {
                            restartList.Add(ManagerNames.AM.ToString());
                            restartList.Add(newVideoInput.Data.Name + "-ALT");
                            restartList.Add(ActionNames.MODIFY.ToString());
                        }
                        // A missing alternate list counts as no slave streams.
                        oldCount = 0;
                        newCount = 0;
                        if (oldVideoInput.AlternateStream.SlaveStreams != null)
                        {
                            oldCount = oldVideoInput.AlternateStream.SlaveStreams.Count;
                        }
                        if (newVideoInput.AlternateStream.SlaveStreams != null)
                        {
                            newCount = newVideoInput.AlternateStream.SlaveStreams.Count;
                        }

                        // oldHasMore is set first and cleared in the else branch. This gives the
                        // same result as the primary stream code above.
                        oldHasMore = true;
                        if (oldCount > newCount)
                        {
                            totalComparisons = newCount;
                        }
                        else
                        {
                            totalComparisons = oldCount;
                            oldHasMore = false;
                        }

                        if (totalComparisons > 0)
                        {
                            for (int i = 0; i < totalComparisons; i++)
                            {
                                oldSlave = oldVideoInput.AlternateStream.SlaveStreams[i];
                                newSlave = newVideoInput.AlternateStream.SlaveStreams[i];
                                if (oldSlave != newSlave)
                                {
                                    if (oldVideoInput.Data.Address.Equals("localhost"))
                                    {
                                        restartList.Add(ManagerNames.AM.ToString());
                                        restartList.Add(oldVideoInput.Data.Name + "-ALT-SLAVE-" + (i + 1));
                                        restartList.Add(ActionNames.MODIFY.ToString());
                                    }
                                }
                            }
                        }

                        if (oldHasMore)
                        {
                            for (int i = totalComparisons; i < oldCount; i++)
                            {
                                if (oldVideoInput.Data.Address.Equals("localhost"))
                                {
                                    restartList.Add(ManagerNames.AM.ToString());
                                    restartList.Add(oldVideoInput.Data.Name + "-ALT-SLAVE-" + (i + 1));
                                    restartList.Add(ActionNames.DELETE.ToString());
                                }
                            }
                        }
                        else if (oldCount < newCount)
                        {
                            for (int i = totalComparisons; i < newCount; i++)
                            {
                                if (newVideoInput.Data.Address.Equals("localhost"))
                                {
                                    restartList.Add(ManagerNames.AM.ToString());
                                    restartList.Add(newVideoInput.Data.Name + "-ALT-SLAVE-" + (i + 1));
                                    restartList.Add(ActionNames.NEW.ToString());
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The alternate stream was removed, which gives DELETE for "-ALT" and for each
                    // of its old slave streams.
                    if (oldVideoInput.Data.Address.Equals("localhost"))
                    {
                        restartList.Add(ManagerNames.AM.ToString());
                        restartList.Add(oldVideoInput.Data.Name + "-ALT");
                        restartList.Add(ActionNames.DELETE.ToString());
                    }
                    // These deletions are gated on the old address, like the "-ALT" deletion
                    // above.
                    if (oldVideoInput.AlternateStream.SlaveStreams != null)
                    {
                        oldCount = oldVideoInput.AlternateStream.SlaveStreams.Count;
                        for (int i = 0; i < oldCount; i++)
                        {
                            if (oldVideoInput.Data.Address.Equals("localhost"))
                            {
                                restartList.Add(ManagerNames.AM.ToString());
                                // The slave name uses the new input's Data.Name. Callers pass
                                // inputs with equal names, so it names the same camera as the
                                // "-ALT" entry.
                                restartList.Add(newVideoInput.Data.Name + "-ALT-SLAVE-" + (i + 1));
                                restartList.Add(ActionNames.DELETE.ToString());
                            }
                        }
                    }
                }
            }
            else
            {
                // The alternate stream was added, which gives NEW for "-ALT" and for each of its
                // slave streams, based on the new camera's address.
                if (newVideoInput.AlternateStream != null)
                {
                    if (newVideoInput.Data.Address.Equals("localhost"))
                    {
                        restartList.Add(ManagerNames.AM.ToString());
                        restartList.Add(newVideoInput.Data.Name + "-ALT");
                        restartList.Add(ActionNames.NEW.ToString());
                    }
                    if (newVideoInput.AlternateStream.SlaveStreams != null)
                    {
                        newCount = newVideoInput.AlternateStream.SlaveStreams.Count;
                        if (newCount > 0)
                        {
                            for (int i = 0; i < newCount; i++)
                            {
                                if (newVideoInput.Data.Address.Equals("localhost"))
                                {
                                    restartList.Add(ManagerNames.AM.ToString());
                                    restartList.Add(newVideoInput.Data.Name + "-ALT-SLAVE-" + (i + 1));
                                    restartList.Add(ActionNames.NEW.ToString());
                                }
                            }
                        }
                    }
                }
            }
            // Recording storages are matched by StorageId, not by position, and are reported under
            // SM. A missing Recording or ReferencedStorages counts as an empty list, which is why
            // both counts start at zero.
            Storage newStorage;
            Storage oldStorage;
            int oldStorageCount = 0;
            bool unmatched;
            // Reused from the stream code. From here on it holds the new storage count.
            totalComparisons = 0;
            if (oldVideoInput.Recording != null && oldVideoInput.Recording.ReferencedStorages != null)
            {
                oldStorageCount = oldVideoInput.Recording.ReferencedStorages.Count;
            }
            if (newVideoInput.Recording != null && newVideoInput.Recording.ReferencedStorages != null)
            {
                totalComparisons = newVideoInput.Recording.ReferencedStorages.Count;
            }
            // For each new storage: MODIFY when a same-Id old storage differs, NEW when no old
            // storage has that Id. Example: old {S1, S2} and new {S2 changed, S3} give MODIFY S2
            // and NEW S3 here, and the next loop adds DELETE S1.
            for (int i = 0; i < totalComparisons; i++)
            {
                newStorage = newVideoInput.Recording.ReferencedStorages[i];
                unmatched = true;
                for (int j = 0; j < oldStorageCount; j++)
                {
                    oldStorage = oldVideoInput.Recording.ReferencedStorages[j];
                    if (newStorage.StorageId == oldStorage.StorageId)
                    {
                        unmatched = false;
                        if (newStorage != oldStorage)
                        {
                            restartList.Add(ManagerNames.SM.ToString());
                            restartList.Add(newStorage.StorageId);
                            restartList.Add(ActionNames.MODIFY.ToString());
                        }
                    }
                }
                if (unmatched)
                {
                    restartList.Add(ManagerNames.SM.ToString());
                    restartList.Add(newStorage.StorageId);
                    restartList.Add(ActionNames.NEW.ToString());
                }
            }
            // Second pass from the old side. Only a missing StorageId is reported, as DELETE,
            // because changes were handled above.
            for (int j = 0; j < oldStorageCount; j++)
            {
                oldStorage = oldVideoInput.Recording.ReferencedStorages[j];
                unmatched = true;
                for (int i = 0; i < totalComparisons; i++)
                {
                    newStorage = newVideoInput.Recording.ReferencedStorages[i];
                    if (oldStorage.StorageId == newStorage.StorageId)
                    {
                        unmatched = false;
                    }
                }
                if (unmatched)
                {
                    restartList.Add(ManagerNames.SM.ToString());
                    restartList.Add(oldStorage.StorageId);
                    restartList.Add(ActionNames.DELETE.ToString());
                }
            }
            #region PTZ Comparison
            // unmatched marks that the old PTZ camera must be deleted, and needNew that the new
            // one must be created. A changed Index counts as delete plus create, while the same
            // Index counts as MODIFY.
            unmatched = false;
            bool needNew = false;
            if (oldVideoInput.PtzController != null)
            {
                if (newVideoInput.PtzController != null)
                {
                    if (oldVideoInput.PtzController != newVideoInput.PtzController)
                    {
                        if (oldVideoInput.PtzController.Index != newVideoInput.PtzController.Index)
                        {
                            unmatched = true;
                            needNew = true;                            
                        }
                        else
                        {
                            // Same Index with other settings changed gives CM MODIFY at the end of
                            // the list.
                            restartList.Add(ManagerNames.CM.ToString());
                            restartList.Add("PTZCAMERA-" + newVideoInput.PtzController.Index);
                            restartList.Add(ActionNames.MODIFY.ToString());
                        }
                    }                    
                }
                else
                {
                    unmatched = true;                   
                }                
            }
            else
            {
                if (newVideoInput.PtzController != null)
                {
                    needNew = true;
                }
            }            
            if (unmatched)
            {
                if (oldVideoInput.PtzController != null)
                {
                    // The three inserts place the CM triple just before the camera's own triple,
                    // which the "localhost" insert at the top of this method provides. For
                    // example, [AM, cam, MODIFY] becomes [CM, PTZCAMERA-n, DELETE, AM, cam,
                    // MODIFY]. IndexOf finds the first string equal to the name, wherever it
                    // appears; a camera with no triple of its own gets the CM triple at the head.
                    int insertIndex = System.Math.Max(restartList.IndexOf(oldVideoInput.Data.Name), 1);
                    restartList.Insert(insertIndex-1,ManagerNames.CM.ToString());
                    restartList.Insert(insertIndex,"PTZCAMERA-"+oldVideoInput.PtzController.Index);
                    restartList.Insert(insertIndex+1,ActionNames.DELETE.ToString());
                }
            }
            // The new PTZ camera is added at the end, after all other triples for this camera. A
            // replaced controller therefore shows DELETE near the camera triple and NEW at the
            // tail.
            if (needNew)
            {
                if (newVideoInput.PtzController != null)
                {
                    restartList.Add(ManagerNames.CM.ToString());
                    restartList.Add("PTZCAMERA-"+newVideoInput.PtzController.Index);
                    restartList.Add(ActionNames.NEW.ToString());
                }
            }
            #endregion
        }

        /// <summary>
        /// Records the removal of a camera that exists only in the old model. The camera's own AM
        /// DELETE goes at the head of the list. DELETE triples are then added for processors (if
        /// activity detection was on), primary slave streams, the alternate stream and its slaves,
        /// and referenced storages, plus a CM DELETE for its PTZ controller. AM entries need
        /// Data.Address to be "localhost"; the other entries do not.
        /// </summary>
        private void DeleteVideoInput(VideoInput delVideoInput, ref List<string> restartList)
        {
            if (delVideoInput.Data.Address.Equals("localhost"))
            {
                // Inserted in reverse so the head reads AM, name, DELETE. Because every call
                // inserts at 0, a camera handled later ends up ahead of cameras handled earlier.
                restartList.Insert(0, ActionNames.DELETE.ToString());
                restartList.Insert(0, delVideoInput.Data.Name);
                restartList.Insert(0, ManagerNames.AM.ToString());
            }
            // Processors are only deleted when activity detection was enabled, the same rule
            // CompareVideoInputs uses. PrimaryStream must not be null, because the slave check
            // below reads it without a guard.
            if (delVideoInput.Data.ActivityDetectionEnabled && delVideoInput.PrimaryStream.VideoProcessors != null)
            {
                foreach (VideoProcessor oldVp in delVideoInput.PrimaryStream.VideoProcessors)
                {
                    restartList.Add(ManagerNames.VPM.ToString());
                    restartList.Add(oldVp.Name);
                    restartList.Add(ActionNames.DELETE.ToString());
                }
            }
            // Every slave position gets a DELETE, numbered from 1. Three slaves give "-SLAVE-1"
            // through "-SLAVE-3".
            if (delVideoInput.PrimaryStream.SlaveStreams != null)
            {
                for (int i = 0; i < delVideoInput.PrimaryStream.SlaveStreams.Count; i++)
                {
                    if (delVideoInput.Data.Address.Equals("localhost"))
                    {
                        restartList.Add(ManagerNames.AM.ToString());
                        restartList.Add(delVideoInput.Data.Name + "-SLAVE-" + (i + 1));
                        restartList.Add(ActionNames.DELETE.ToString());
                    }
                }
            }
            if (delVideoInput.AlternateStream != null)
            {
                if (delVideoInput.Data.Address.Equals("localhost"))
                {
                    restartList.Add(ManagerNames.AM.ToString());
                    restartList.Add(delVideoInput.Data.Name + "-ALT");
                    restartList.Add(ActionNames.DELETE.ToString());
                }
                if (delVideoInput.AlternateStream.SlaveStreams != null)
                {
                    for (int i = 0; i < delVideoInput.AlternateStream.SlaveStreams.Count; i++)
                    {
                        if (delVideoInput.Data.Address.Equals("localhost"))
                        {
                            restartList.Add(ManagerNames.AM.ToString());
                            restartList.Add(delVideoInput.Data.Name + "-ALT-SLAVE-" + (i + 1));
                            restartList.Add(ActionNames.DELETE.ToString());
                        }
                    }
                }
            }
            // Each referenced storage gets SM DELETE by its StorageId.
            if (delVideoInput.Recording != null && delVideoInput.Recording.ReferencedStorages != null)
            {
                foreach (Storage s in delVideoInput.Recording.ReferencedStorages)
                {
                    restartList.Add(ManagerNames.SM.ToString());
                    restartList.Add(s.StorageId);
                    restartList.Add(ActionNames.DELETE.ToString());
                }
            }
            if (delVideoInput.PtzController != null)
            {
                // Same positional insert as in CompareVideoInputs. The PTZ DELETE triple lands
                // just before the camera's AM triple, or at the head when it has none.
                int insertIndex = System.Math.Max(restartList.IndexOf(delVideoInput.Data.Name), 1);
                restartList.Insert(insertIndex-1,ManagerNames.CM.ToString());
                restartList.Insert(insertIndex,"PTZCAMERA-"+delVideoInput.PtzController.Index);
                restartList.Insert(insertIndex+1,ActionNames.DELETE.ToString());
            }
        }

        /// <summary>
        /// Counterpart of DeleteVideoInput for a camera that exists only in the new model, except
        /// that every triple is added at the end in order rather than inserted. It adds AM NEW for
        /// the camera, VPM NEW for processors when activity detection is on, and AM NEW for each
        /// primary slave, the alternate stream and its slaves. It also adds SM NEW for each storage
        /// and, for a PTZ controller, a CPM MODIFY for its serial port followed by CM NEW.
        /// </summary>
        private void NewVideoInput(VideoInput newVideoInput, ref List<string> restartList)
        {
            // Only a "localhost" address gets the camera's own entry and its stream entries.
            if (newVideoInput.Data.Address.Equals("localhost"))
            {
                restartList.Add(ManagerNames.AM.ToString());
                restartList.Add(newVideoInput.Data.Name);
                restartList.Add(ActionNames.NEW.ToString());
            }
            if (newVideoInput.Data.ActivityDetectionEnabled && newVideoInput.PrimaryStream.VideoProcessors != null)
            {
                foreach (VideoProcessor newVp in newVideoInput.PrimaryStream.VideoProcessors)
                {
                    restartList.Add(ManagerNames.VPM.ToString());
                    restartList.Add(newVp.Name);
                    restartList.Add(ActionNames.NEW.ToString());
                }
            }
            if (newVideoInput.PrimaryStream.SlaveStreams != null)
            {
                for (int i = 0; i < newVideoInput.PrimaryStream.SlaveStreams.Count; i++)
                {
                    if (newVideoInput.Data.Address.Equals("localhost"))
                    {
                        restartList.Add(ManagerNames.AM.ToString());
                        restartList.Add(newVideoInput.Data.Name + "-SLAVE-" + (i + 1));
                        restartList.Add(ActionNames.NEW.ToString());
                    }
                }
            }
            if (newVideoInput.AlternateStream != null)
            {
                if (newVideoInput.Data.Address.Equals("localhost"))
                {
                    restartList.Add(ManagerNames.AM.ToString());
                    restartList.Add(newVideoInput.Data.Name + "-ALT");
                    restartList.Add(ActionNames.NEW.ToString());
                }
                if (newVideoInput.AlternateStream.SlaveStreams != null)
                {
                    for (int i = 0; i < newVideoInput.AlternateStream.SlaveStreams.Count; i++)
                    {
                        if (newVideoInput.Data.Address.Equals("localhost"))
                        {
                            restartList.Add(ManagerNames.AM.ToString());
                            restartList.Add(newVideoInput.Data.Name + "-ALT-SLAVE-" + (i + 1));
                            restartList.Add(ActionNames.NEW.ToString());
                        }
                    }
                }
            }
            if (newVideoInput.Recording != null && newVideoInput.Recording.ReferencedStorages != null)
            {
                foreach (Storage s in newVideoInput.Recording.ReferencedStorages)
                {
                    restartList.Add(ManagerNames.SM.ToString());
                    restartList.Add(s.StorageId);
                    restartList.Add(ActionNames.NEW.ToString());
                }
            }
            if (newVideoInput.PtzController != null)
            {
                // Goes through the serial ports of the configuration that owns this input, found
                // through Parent. Each port whose Index equals the controller's SerialPortIndex is
                // marked as modified, keyed General.Name + "_" + Index as in the serial port
                // section. Parent must be a VwConfiguration with a Device and a non-null
                // SerialPorts list, or the cast or the loop throws.
                foreach (SerialPort sp in ((VwConfiguration)newVideoInput.Parent).Device.SerialPorts)
                {
                    if (sp.Index == newVideoInput.PtzController.SerialPortIndex)
                    {
                        restartList.Add(ManagerNames.CPM.ToString());
                        restartList.Add(((VwConfiguration)newVideoInput.Parent).Device.General.Name + "_" + sp.Index);
                        restartList.Add(ActionNames.MODIFY.ToString());
                    }
                }
                // The camera is added after its port, so the port entry comes first in the list.
                restartList.Add(ManagerNames.CM.ToString());
                restartList.Add("PTZCAMERA-"+newVideoInput.PtzController.Index);
                restartList.Add(ActionNames.NEW.ToString());
            }            
        }

        /// <summary>
        /// Pairs old and new video inputs by Data.Name. Each pair that compares unequal goes to
        /// CompareVideoInputs, each old-only input goes to DeleteVideoInput, and each new-only
        /// input goes to NewVideoInput. When one list is null, every input in the other list is
        /// created or deleted; when both are null, nothing is added.
        /// </summary>
        private void CompareVideoInputLists(List<VideoInput> oldVideoInputList, List<VideoInput> newVideoInputList,
                ref List<string> restartList)
        {
            if (newVideoInputList != null)
            {
                if (oldVideoInputList != null)
                {
                    // Both lists are sorted in place so SequenceEqual can skip all work when the
                    // same inputs appear in another order. VideoInput must be comparable.
                    newVideoInputList.Sort();
                    oldVideoInputList.Sort();
                    if (!newVideoInputList.SequenceEqual(oldVideoInputList))
                    {
                        bool found;
                        // The old side runs first, so deletions and modifications happen before
                        // creations. DeleteVideoInput and CompareVideoInputs insert camera triples
                        // at the head, so among them the camera handled last ends up first in the
                        // list.
                        foreach (VideoInput oldVi in oldVideoInputList)
                        {
                            found = false;
                            foreach (VideoInput newVi in newVideoInputList)
                            {
                                // Duplicate names on the new side each trigger a separate
                                // comparison against the same old input.
                                if (newVi.Data.Name == oldVi.Data.Name)
                                {
                                    found = true;
                                    if (newVi != oldVi)
                                    {
                                        CompareVideoInputs(oldVi, newVi, ref restartList);
                                    }
                                }
                            }
                            if (!found)
                            {
                                DeleteVideoInput(oldVi, ref restartList);
                            }
                        }
                        // The second pass only looks for names missing from the old list.
                        // NewVideoInput adds at the end, so new cameras follow everything else.
                        foreach (VideoInput newVi in newVideoInputList)
                        {
                            found = false;
                            foreach (VideoInput oldVi in oldVideoInputList)
                            {
                                if (newVi.Data.Name == oldVi.Data.Name)
                                {
                                    found = true;
                                }
                            }
                            if (!found)
                            {
                                NewVideoInput(newVi, ref restartList);
                            }
                        }
                    }
                }
                else
                {
                    // No old list: every new input is created in list order.
                    foreach (VideoInput newVi in newVideoInputList)
                    {
                        NewVideoInput(newVi, ref restartList);
                    }
                }
            }
            else if (oldVideoInputList != null)
            {
                // No new list: every old input is deleted. Because of the head inserts, the last
                // old input appears first.
                foreach (VideoInput oldVi in oldVideoInputList)
                {
                    DeleteVideoInput(oldVi, ref restartList);
                }
            }
        }
    }
}
