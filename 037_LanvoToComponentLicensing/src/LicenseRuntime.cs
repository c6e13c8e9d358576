/*
 * Loads a signed license file, checks it, and answers whether license objects and their parameters
 * allow a requested use. Initialize reads the file under a writer lock, rejects it through
 * IsLicenseFileValid, and rebuilds two lookups: license id to a LicenseObjectIdKey holding that
 * object's parameters, and license name to id. Public checks take a reader lock, resolve a name to
 * an id, confirm the object is in date and not LM_NOLICENSE, then compare the caller's value with
 * one parameter, reporting failure by throwing. A FileSystemWatcher reruns Initialize when license
 * files change, so the lookups can be replaced while in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Logger;
using System.Threading;
using System.IO;


namespace LanvoTo.Component.Licensing
{
    using PRITANEX.License;


    public class LicenseRuntime : ILicenseRuntime
    {
        // Default name of License file.
        public static string
            DefaultLicenseFilename = "WebTimeServer.license";

        // Where is the current licensefile placed.
        public string
            LicenseFilename { get; private set; }

        // Status from reading and validating the license file.
        private LicenseVerifySignature.SignatureStatus
            status;

        //  Licensefile contentent struct.
        private LicenseFile
            licenseFile;

        //  Key is LicenseId value LicenseObjectIdKey. Contains all parameters too, uses
        //  another private structure LicenseObjectIdKey.
        private Dictionary<int, LicenseObjectIdKey>
            licenseObjects;

        //  Contains all license objects through a mapping. Name to LicenseId.
        private Dictionary<string, int>
            nameToId;

        /// <summary>
        /// Any *.license file created or written in the current working directory triggers a reload
        /// of LicenseFilename, whichever file raised the event.
        /// </summary>
        private FileSystemWatcher
            watcher;

        //   Lock the internal structures while doing activities.
        private ReaderWriterLock
            rwLock;

        //
        //  Default constructor used to locate the license.
        //
        public LicenseRuntime() : this(DefaultLicenseFilename) { }


        //
        // Constructor to object.
        public LicenseRuntime( string licenseFilename)
        {
            // Created first because Initialize, called at the end of this constructor, takes its
            // writer lock.
            rwLock = new ReaderWriterLock();

            LicenseFilename = licenseFilename;

            //  Set watch on licence file not to change without getting this library
            //  informed.
            watcher = new FileSystemWatcher(Environment.CurrentDirectory, "*.license");
            watcher.IncludeSubdirectories = false;
            watcher.Created += new FileSystemEventHandler(watcher_Created);
            watcher.Changed += new FileSystemEventHandler(watcher_Changed);
            watcher.Deleted += new FileSystemEventHandler(watcher_Deleted);
            watcher.Error += new ErrorEventHandler(watcher_Error);
            watcher.Renamed += new RenamedEventHandler(watcher_Renamed);
            // Limits Changed notifications to last-write updates of matching files.
            watcher.NotifyFilter = NotifyFilters.LastWrite;
            // Events arrive on thread-pool threads, so reloads can run alongside checks on other
            // threads; the reader/writer lock orders them.
            watcher.EnableRaisingEvents = true;
            
            // An unreadable or rejected file makes Initialize throw, so the constructor fails and
            // no instance is produced.
            Initialize("Constructor");
        }

        private void watcher_Renamed(object sender, RenamedEventArgs e)
        {
        }

        private void watcher_Error(object sender, ErrorEventArgs e)
        {
        }

        private void watcher_Deleted(object sender, FileSystemEventArgs e)
        {
        }

        /// <summary>
        /// Time of the last Changed event, used to collapse bursts; starting at MinValue makes the
        /// first event always reload.
        /// </summary>
        DateTime prevLicenseUpdate = DateTime.MinValue;
        private void watcher_Changed(object sender, FileSystemEventArgs e)
        {
            // One save can raise several Changed events, so only an event more than one second
            // after the previous one reloads. Example: events at 0.0 s, 0.3 s and 2.0 s reload at
            // 0.0 s and 2.0 s, while the 0.3 s event is only written to the console.
            if ((DateTime.Now - prevLicenseUpdate).TotalSeconds > 1)
            {
                Initialize("Changed: " + e.ChangeType.ToString());
            }
            else
                Console.WriteLine("Changed event again...");

            // Updated on skipped events too, so a stream of events each under a second apart
            // reloads only once, at its start.
            prevLicenseUpdate = DateTime.Now;
        }

        private void watcher_Created(object sender, FileSystemEventArgs e)
        {
            // Reloads without the one-second filter used for Changed.
            Initialize("Created");
        }

        //
        // Initialize with a new license file.
        private void Initialize(string eventName)
        {
            try
            {
                Log log = LogHandler.CreateLogger("Licensing");
                // The writer lock excludes every reader-locked check while fields are replaced;
                // the finally releases it even when reading or validation throws.
                rwLock.AcquireWriterLock(Timeout.Infinite);

                log.Info("+++Reading license file (event:{0}).", eventName);
                // Overwrites licenseFile and status before validation. If the file is then
                // rejected, these two hold the rejected content while licenseObjects and nameToId
                // keep the previous load.
                licenseFile = LicenseFileIO.Read(LicenseFilename, out status);
                // Throws on any rejection, skipping the rebuild below; the exception leaves
                // Initialize, whether it came from the constructor or a watcher handler.
                IsLicenseFileValid();
                log.Info("   *License file is valid.");
                log.Info("   *{0}", licenseFile.LicensedCustomer.ToString());
                log.Info("   *{0}", licenseFile.LicenseSystemPeriod.ToString());

                // A duplicate license name or id makes Add below throw ArgumentException, leaving
                // these new maps holding only the objects added before it.
                licenseObjects = new Dictionary<int, LicenseObjectIdKey>();
                nameToId = new Dictionary<string, int>();

                log.Info("   *The following licenseobjects found:");
                foreach (LicenseObject l in licenseFile.LicenseObjectList)
                {
                    log.Info("   *{0}", l.ToString());
                    nameToId.Add(l.Name, l.LicenseId);
                    // Assigning LicenseObject in the initializer runs its setter, which builds
                    // that object's parameter maps.
                    licenseObjects.Add(l.LicenseId, new LicenseObjectIdKey() { LicenseObject = l });
                    foreach (LicenseParam lp in l.ParamList)
                    {
                        log.Info("       +{0}", lp.ToString());
                    }
                }



            }
            finally
            {
                rwLock.ReleaseWriterLock();

            }
        }

        //
        // Check basic info in licence file. By not having a valid license file, the LicenseRuntime
        // won't load at all.
        //
        private void IsLicenseFileValid()
        {
            // Checks run in order (signature status, presence, start date, end date, mode), and
            // the first failure throws.
            if (status != LicenseVerifySignature.SignatureStatus.Valid)
                throw new LicenseFileNotValidException(status);

            if (licenseFile == null)
                throw new LicenseFileNotValidException(LicenseVerifySignature.SignatureStatus.NotFound);

            // Dates are strings parsed by DateTime.Parse with the current culture. The window
            // includes its ends: ValidTo equal to now still passes, because only ValidTo earlier
            // than now rejects.
            if (DateTime.Parse(licenseFile.LicenseSystemPeriod.ValidFrom) > DateTime.Now)
                throw new LicenseDateRangeException(0, null);

            if (DateTime.Parse(licenseFile.LicenseSystemPeriod.ValidTo) < DateTime.Now)
                throw new LicenseDateRangeException(0, null);

            // Only the three listed modes are accepted; LM_NOLICENSE and any other value reject the whole
            // file.
            switch (licenseFile.LicenseSystemPeriod.LicenseMode)
            {
                case LicenseMode.LM_NOLICENSE:
                    throw new LicenseModeException("LicenseMode eq LM_NOLICENSE");

                case LicenseMode.LM_DEMO:
                case LicenseMode.LM_STANDARD:
                case LicenseMode.LM_DEBIT:
                    break;

                default:
                    throw new LicenseRuntimeException("LicenseMode value missing.");
            }
        }



        //
        // Lock for reading class structures.
        private void ReadLock()
        {
            // Waits without limit. ReaderWriterLock locks belong to a thread, so the matching
            // ReadLockRelease must run on the same thread, which each caller ensures with a
            // finally block.
            rwLock.AcquireReaderLock(Timeout.Infinite);
        }


        //
        // Unlock after reading.
        private void ReadLockRelease()
        {
            rwLock.ReleaseReaderLock();
        }


        //
        // Get info about the license holding company.
        public LicensedCustomer LicensedCustomer
        {
            get
            {
                // Returns the content of the most recent read, including one that
                // IsLicenseFileValid rejected.
                return licenseFile.LicensedCustomer;
            }
        }

        //
        // Get information about the license set.
        public LicenseSystemPeriod LicensePeriod
        {
            get
            {
                return licenseFile.LicenseSystemPeriod;
            }
        }



        //
        // True if there is a valid license able to inspect with parameters
        //
        public bool IsLicenseObjectValid(string name)
        {
            // Unlike the throwing checks, this reports no load yet, an unknown name, an
            // out-of-date object or LM_NOLICENSE as false.
            if (licenseObjects == null)
                return false;

            int licenseId;

            if( !nameToId.TryGetValue(name, out licenseId))
                return false;

            LicenseObjectIdKey licObj = licenseObjects[licenseId];
            if (licObj == null)
                return false;

            LicenseObject l = licObj.LicenseObject;

            DateTime now = DateTime.Now;

            // The same inclusive date window as the file-level check, but using the object's own
            // dates.
            if (DateTime.Parse(l.ValidFrom) > now || DateTime.Parse(l.ValidTo) < now)
                return false;
            if (l.LicenseMode == LicenseMode.LM_NOLICENSE)
                return false;

            return true;
        }



        //
        // Check if object is a valid one. All license objects are serches this way.
        private LicenseObjectIdKey internalLicenseObjectValid(string name)
        {
            // The nameToId indexer throws KeyNotFoundException for an unknown name, unlike
            // Name2Id, which throws LicenseObjectNameException.
            return internalLicenseObjectValid(nameToId[name]);
        }


        //
        // Check if object is a valid one. All license objects are serches this way.
        private LicenseObjectIdKey internalLicenseObjectValid(int licenseId)
        {
            if (licenseObjects == null)
                throw new LicenseNotPresentException(licenseId, "");

            // An id that was never loaded makes this dictionary indexer throw
            // KeyNotFoundException.
            LicenseObjectIdKey licObj = licenseObjects[licenseId];
            if (licObj == null)
                throw new LicenseNotPresentException(licenseId, null);

            LicenseObject l = licObj.LicenseObject;
            DateTime now = DateTime.Now;

            // Failing dates throw LicenseNotPresentException while LM_NOLICENSE throws
            // LicenseModeException, so callers can tell an expired object from an unlicensed one.
            if (DateTime.Parse(l.ValidFrom) > now || DateTime.Parse(l.ValidTo) < now)
                throw new LicenseNotPresentException(licenseId, l.Name);

            if (l.LicenseMode == LicenseMode.LM_NOLICENSE)
                throw new LicenseModeException(string.Format("No license for this license object: {0}", l.Name));

            // Returns the entry so the parameter checks reuse this lookup.
            return licObj;
        }


        /// <summary>
        /// Used by the public name overloads so an unknown license name surfaces as
        /// LicenseObjectNameException.
        /// </summary>
        private int Name2Id(string name)
        {
            int licenseId;

            if (!nameToId.TryGetValue(name, out licenseId))
                throw new LicenseObjectNameException(name);

            return licenseId;
        }


        //
        // This is the structure that contains a license object's parameters and its valid parameters
        // based on its defintions.
        public class LicenseObjectIdKey
        {
            private LicenseObject
                licenseObject;


            // Ordered list in Id order of all possible parameters.
            public Dictionary<int, LicenseParam>
                Parameters { get; private set; }


            // Name to parameter id mapping.
            private Dictionary<string, int>
                nameToId;



            /// <summary>
            /// Leaves Parameters and the name map null; both indexers work only after LicenseObject
            /// is assigned.
            /// </summary>
            public LicenseObjectIdKey()
            {
            }


            //
            // Get parameter by id, if possible
            public LicenseParam this[int paramId]
            {
                get
                {
                    LicenseParam p = null;

                    // A missing id throws LicenseParameterIdException instead of returning null.
                    if( !Parameters.TryGetValue(paramId, out p))
                        throw new LicenseParameterIdException(paramId);

                    return p;
                }
            }


            //
            // Get parameter by name, if possible
            //
            public LicenseParam this[string name]
            {
                get
                {
                    int paramId = 0;

                    // A missing name throws LicenseParameterNameException; a found name always
                    // maps to an id added to Parameters by the same loop.
                    if( !nameToId.TryGetValue(name, out paramId))
                        throw new LicenseParameterNameException(name);

                    return Parameters[paramId];
                }
            }


            // The valid license object
            public LicenseObject LicenseObject
            {
                get
                {
                    return licenseObject;
                }
                set
                {
                    // Setting the object rebuilds both maps from its ParamList, so they always
                    // describe the current object; a duplicate parameter id or name makes Add
                    // throw ArgumentException.
                    licenseObject = value;

                    Parameters = new Dictionary<int, LicenseParam>();
                    nameToId = new Dictionary<string, int>();

                    foreach (LicenseParam lp in licenseObject.ParamList)
                    {
                        Parameters.Add(lp.ParameterId, lp);
                        nameToId.Add(lp.Name, lp.ParameterId);
                    }


                }
            }
        }


        /// <summary>
        /// A given id takes priority over the name. The name overloads pass a null id, so their
        /// name is looked up instead, and either indexer throws when the parameter is absent.
        /// </summary>
        private LicenseParam GetParameter(LicenseObjectIdKey licenseObjectIdKey, int? parameterId, string parameterName)
        {
            LicenseParam lp = null;

            if (parameterId.HasValue)
                lp = licenseObjectIdKey[parameterId.Value];
            else
                lp = licenseObjectIdKey[parameterName];


            return lp;
        }


        /// <summary>
        /// Returns normally when the object is usable; failures are reported only as exceptions
        /// from internalLicenseObjectValid.
        /// </summary>
        public void LicenseObjectValid(int licenseId)
        {
            try
            {
                ReadLock();
                internalLicenseObjectValid(licenseId);
            }
            finally
            {
                ReadLockRelease();
            }
        }



        public void LicenseObjectValid(string name)
        {
            try
            {
                ReadLock();
                internalLicenseObjectValid(Name2Id(name));
            }
            finally
            {
                ReadLockRelease();
            }
        }



        public void LicenseObjectParameterEqualValid(string licenseName, string parameterName, object val)
        {
            try
            {
                ReadLock();
                // Name2Id runs inside the lock, so the name resolves against the same load that is
                // then checked.
                LicenseObjectParameterEqualValid(Name2Id(licenseName), null, parameterName, val);
            }
            finally
            {
                ReadLockRelease();
            }
        }



        public void LicenseObjectParameterEqualValid(int licenseId, int parameterId, object val)
        {
            try
            {
                ReadLock();
                LicenseObjectParameterEqualValid(licenseId, parameterId, null, val);
            }
            finally
            {
                ReadLockRelease();
            }
        }



        /// <summary>
        /// Numeric parameters compare as int. val must be a boxed int, otherwise the cast throws
        /// InvalidCastException, and the stored Value string must parse as an int. Example: Value
        /// "5" accepts only val 5.
        /// </summary>
        private void LicenseObjectParameterEqualValid(int licenseId, int? parameterId, string parameterName, object val)
        {
            LicenseObjectIdKey licenseObjectIdKey = internalLicenseObjectValid(licenseId); 

            LicenseParam lp = GetParameter(licenseObjectIdKey, parameterId, parameterName);

            if( lp is LicenseParamNum )
            {
                int value = (int)val;
                var x = lp as LicenseParamNum;
                if( value != int.Parse(x.Value))
                {
                    throw new LicenseParameterException(string.Format("License object '{0}'(id: {1}) Paramter '{2}' (id:{3}) is not correct",
                        licenseObjectIdKey.LicenseObject.Name,
                        licenseObjectIdKey.LicenseObject.LicenseId,
                        lp.Name,
                        lp.ParameterId));
                }
            }
            else if (lp is LicenseParamEnum )
            {
                // Enum parameters compare strings with String.CompareTo, which uses the current
                // culture; a null val throws NullReferenceException.
                string value = (string)val;
                var x = lp as LicenseParamEnum;

                if (value.CompareTo(x.Value) != 0)
                {
                    throw new LicenseParameterException(string.Format("License object '{0}'(id: {1}) Paramter '{2}' (id:{3}) is not correct",
                        licenseObjectIdKey.LicenseObject.Name,
                        licenseObjectIdKey.LicenseObject.LicenseId,
                        lp.Name,
                        lp.ParameterId));
                }
            }
            else if (lp != null)
            {
                throw new LicenseParameterException(string.Format("Unsupported parameter type in license object '{0}'(id: {1}) Paramter '{2}' (id:{3}).",
                         licenseObjectIdKey.LicenseObject.Name,
                         licenseObjectIdKey.LicenseObject.LicenseId,
                         lp.Name,
                         lp.ParameterId));


            }

        }



        public void LicenseObjectParameterGreaterValid(string licenseName, string parameterName, object val)
        {
            try
            {
                ReadLock();
                LicenseObjectParameterGreaterValid(Name2Id(licenseName), null, parameterName, val);
            }
            finally
            {
                ReadLockRelease();
            }
        }

        public void LicenseObjectParameterGreaterValid(int licenseId, int parameterId, object val)
        {
            try
            {
                ReadLock();
                LicenseObjectParameterGreaterValid(licenseId, parameterId, null, val);
            }
            finally
            {
                ReadLockRelease();
            }
        }

        /// <summary>
        /// The numeric check passes when val is at least the stored value: with Value "10", val 10
        /// or 11 passes and 9 throws.
        /// </summary>
        private void LicenseObjectParameterGreaterValid(int licenseId, int? parameterId, string parameterName, object val)
        {
            LicenseObjectIdKey licenseObjectIdKey = internalLicenseObjectValid(licenseId);

            LicenseParam lp = GetParameter(licenseObjectIdKey, parameterId, parameterName);

            if (lp is LicenseParamNum)
            {
                int value = (int)val;
                var x = lp as LicenseParamNum;
                if (value < int.Parse(x.Value))
                {
                    throw new LicenseParameterException(string.Format("License object '{0}'(id: {1}) Paramter '{2}' (id:{3}) is greater than current value.",
                        licenseObjectIdKey.LicenseObject.Name,
                        licenseObjectIdKey.LicenseObject.LicenseId,
                        lp.Name,
                        lp.ParameterId));
                }
            }
            else if (lp is LicenseParamEnum)
            {
                string value = (string)val;
                var x = lp as LicenseParamEnum;

                // For enum parameters the test runs the other way. The check passes only when val
                // sorts before the stored text: stored "B" accepts "A" and rejects "B" and "C".
                if (value.CompareTo(x.Value) >= 0)
                {
                    throw new LicenseParameterException(string.Format("License object '{0}'(id: {1}) Paramter '{2}' (id:{3}) is not correct.",
                        licenseObjectIdKey.LicenseObject.Name,
                        licenseObjectIdKey.LicenseObject.LicenseId,
                        lp.Name,
                        lp.ParameterId));
                }
            }
            else if (lp != null)
            {
                throw new LicenseParameterException(string.Format("Unsupported parameter type in license object '{0}'(id: {1}) Paramter '{2}' (id:{3}).",
                         licenseObjectIdKey.LicenseObject.Name,
                         licenseObjectIdKey.LicenseObject.LicenseId,
                         lp.Name,
                         lp.ParameterId));


            }
        }





        public void LicenseObjectParameterLessValid(string licenseName, string parameterName, object val)
        {
            try
            {
                ReadLock();
                LicenseObjectParameterLessValid(Name2Id(licenseName), null, parameterName, val);
            }
            finally
            {
                ReadLockRelease();
            }
        }

        public void LicenseObjectParameterLessValid(int licenseId, int parameterId, object val)
        {
            try
            {
                ReadLock();
                LicenseObjectParameterLessValid(licenseId, parameterId, null, val);
            }
            finally
            {
                ReadLockRelease();
            }
        }

        /// <summary>
        /// The numeric check passes only when val is strictly below the stored value: with Value
        /// "10", val 9 passes and 10 throws.
        /// </summary>
        private void LicenseObjectParameterLessValid(int licenseId, int? parameterId, string parameterName, object val)
        {
            LicenseObjectIdKey licenseObjectIdKey = internalLicenseObjectValid(licenseId);

            LicenseParam lp = GetParameter(licenseObjectIdKey, parameterId, parameterName);

            if (lp is LicenseParamNum)
            {
                int value = (int)val;
                var x = lp as LicenseParamNum;
                if (value >= int.Parse(x.Value))
                {
                    throw new LicenseParameterException(string.Format("License object '{0}'(id: {1}) Paramter '{2}' (id:{3}) is less than current value.",
                        licenseObjectIdKey.LicenseObject.Name,
                        licenseObjectIdKey.LicenseObject.LicenseId,
                        lp.Name,
                        lp.ParameterId));
                }
            }
            else if (lp is LicenseParamEnum)
            {
                string value = (string)val;
                var x = lp as LicenseParamEnum;

                // The enum test passes only when val sorts after the stored text: stored "B"
                // accepts "C" and rejects "A" and "B".
                if (value.CompareTo(x.Value) <= 0)
                {
                    throw new LicenseParameterException(string.Format("License object '{0}'(id: {1}) Paramter '{2}' (id:{3}) is not correct.",
                        licenseObjectIdKey.LicenseObject.Name,
                        licenseObjectIdKey.LicenseObject.LicenseId,
                        lp.Name,
                        lp.ParameterId));
                }
            }
            else if (lp != null)
            {
                throw new LicenseParameterException(string.Format("Unsupported parameter type in license object '{0}'(id: {1}) Paramter '{2}' (id:{3}).",
                         licenseObjectIdKey.LicenseObject.Name,
                         licenseObjectIdKey.LicenseObject.LicenseId,
                         lp.Name,
                         lp.ParameterId));


            }
        }


        /// <summary>
        /// Reads one fixed license object and parameter by name and returns the parameter's value.
        /// An unknown, out-of-date or LM_NOLICENSE object, or a missing parameter, throws before
        /// the conversion.
        /// </summary>
        public int MaxUsers()
        {
            int licenseId = Name2Id("Tidregistrering/Personregister");

            LicenseObjectIdKey licenseObjectIdKey = internalLicenseObjectValid(licenseId);

            LicenseParam lp = GetParameter(licenseObjectIdKey, null, "Antal personer");

            // If the parameter is not numeric, x is null and reading x.Value throws
            // NullReferenceException.
            var x = lp as LicenseParamNum;
            
            // Convert.ToInt32 on the stored string throws FormatException for text that is not an
            // integer.
            return Convert.ToInt32(x.Value);
        }
    }
}
