/*
 * Loads an image-processing plugin assembly, drives it through reflection and runs it on a worker
 * loop. ImageComponentWorker picks the assembly path from app settings in CreateComponent.
 * ImageComponentWrapper scans the assembly's public types for one whose members match a fixed set
 * of signature features, creates it with its parameterless constructor and forwards
 * IImageComponent calls to it by name. Each task copies the request data into the plugin's Action
 * object, invokes ProcessWrapper and copies the values back. ExecuteTask and Run hand off through
 * a start and a done AutoResetEvent, and pendingCount tracks the task in flight.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Configuration;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading;
using System.Linq;
using System.Runtime.CompilerServices;


namespace ImageGear.Web
{
    /// <summary>
    /// Adapts a plugin type, found by matching member signatures, to IImageComponent. Until
    /// FindTargetClass finds a type, targetAPIType stays null and each forwarding member returns a
    /// default instead of calling into the plugin.
    /// </summary>
    class ImageComponentWrapper : IImageComponent
    {
        /// <summary>
        /// Collects a FeatureSpec for every public member examined during the scan, across all
        /// types; nothing here removes entries, so its count grows with each type inspected.
        /// </summary>
        private List<FeatureSpec> missingFeatures;

        /// <summary>
        /// Signatures a candidate type must satisfy; each entry's foundInType flag records whether
        /// the type under inspection has supplied a matching member, and checkForCompleteMatch
        /// clears the flags when a type falls short.
        /// </summary>
        private List<FeatureSpec> knownTargetFeatures;

        private TraceLogger logger;

        /// <summary>
        /// Set only by checkForCompleteMatch once a type satisfies every known feature, and
        /// reported by FindTargetClass.
        /// </summary>
        private bool isMatchFound;

        private Assembly plugin;

        /// <summary>
        /// The matched plugin type; it stays null until a match, and while it is null the
        /// forwarding members return defaults.
        /// </summary>
        private Type targetAPIType;

        /// <summary>
        /// Created by InstantiateTargetAPIClass; every reflected call made by the forwarding
        /// members targets this object.
        /// </summary>
        private object componentInstance;

        private ConstructorInfo componentInstanceConstructorInfo;

        /// <summary>
        /// Request data shared with callers through ImageDataRequest; PerformTask pushes it into
        /// the plugin's Action object and refills it afterwards.
        /// </summary>
        private ImageComponentData myImageDataRequest;

        /// <summary>
        /// Constructor for our wrapper class
        /// </summary>
        internal ImageComponentWrapper(Assembly passedInPlugin)
        {
            plugin = passedInPlugin;

            missingFeatures = new List<FeatureSpec>(1);

            knownTargetFeatures = new List<FeatureSpec>(1);

            logger = TraceLogger.Default;

            myImageDataRequest = new ImageComponentData();

            // Must run after knownTargetFeatures is created, because it fills that list.
            InitializeMissingList();
        }

        #region IImageComponent Members

        public PegasusComponentData ImageDataRequest
        {
            get { return myImageDataRequest; }
            // The cast requires an ImageComponentData; any other PegasusComponentData subtype
            // throws InvalidCastException.
            set { myImageDataRequest = (ImageComponentData)value; }
        }

        public bool IsControlLicensed
        {
            get
            {
                if (targetAPIType != null)
                {
                    // The property is looked up by name on the matched type at each access, and
                    // the boxed result is unboxed as bool, so the plugin's property must be a
                    // bool.
                    PropertyInfo triggerLic = targetAPIType.GetProperty("IsControlLicensed");
                    return (bool)triggerLic.GetValue(componentInstance, null);
                }
                else
                {
                    return false;
                }

            }
            set
            {
                // Without a matched type, the assignment is silently dropped.
                if (targetAPIType != null)
                {
                    PropertyInfo triggerLic = targetAPIType.GetProperty("IsControlLicensed");
                    triggerLic.SetValue(componentInstance, value, null);
                }
            }
        }

        public int PerformTask()
        {

            // Stays -1 when no plugin type was matched, and callers receive that value as the task
            // status.
            int innerStatus = -1;
            if (targetAPIType != null)
            {
                // The plugin's Action property holds the object that carries the per-request
                // values; the copy helpers reflect over that object's runtime type, not over the
                // plugin type.
                PropertyInfo actionProp = targetAPIType.GetProperty("Action");
                object enumValue = actionProp.GetValue(componentInstance, null);

                // The order matters: the request is copied in before ProcessWrapper runs and
                // copied back after it, so the plugin reads the caller's inputs and the caller
                // sees whatever the plugin wrote, such as streams or content types.
                InitializeAPIClass(enumValue, myImageDataRequest);
                MethodInfo processWrapper = targetAPIType.GetMethod("ProcessWrapper");

                // ProcessWrapper is invoked with no arguments, and its boxed return must be an
                // Int32 for the unboxing cast to succeed.
                innerStatus = (int)processWrapper.Invoke(componentInstance, null);

                // PopulatePropertiesFromAPIClass fills and returns the same myImageDataRequest
                // instance, so callers read the results through ImageDataRequest.
                PegasusComponentData results = PopulatePropertiesFromAPIClass(enumValue, myImageDataRequest);
            }

            return innerStatus;
        }

        public void Shutdown()
        {
            if (targetAPIType != null)
            {
                // Invoked with no arguments; if the plugin type has no public Shutdown, GetMethod
                // returns null and the Invoke call throws NullReferenceException.
                MethodInfo ShutdownMethod = targetAPIType.GetMethod("Shutdown");
                ShutdownMethod.Invoke(componentInstance, null);
            }
        }

        /// <summary>
        /// Passes the given data straight to the plugin's PerformUnlicensedTask, without the
        /// Action-object copying that PerformTask does; returns 0 when no type was matched.
        /// </summary>
        public int PerformUnlicensedTask(ImageComponentData imageComponentdata)
        {
            if (targetAPIType != null)
            {
                MethodInfo processWrapper = targetAPIType.GetMethod("PerformUnlicensedTask");
                object[] parameters = { imageComponentdata };
                return (int)processWrapper.Invoke(componentInstance, parameters);
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// Getting the "wrapper object"
        /// </summary>
        /// <returns> returns "this" object </returns>
        public IImageComponent GetObjectWrapper() { return this; }

        /// <summary>
        /// function that returns if we are sucessful in finding the target class to wrap.
        /// </summary>
        /// <returns>bool indiciating "isTargetClassFound"</returns>
        internal bool FindTargetClass() { ExamineModuleTypes(); return isMatchFound; }

        /// <summary>
        /// Instantiation of the API class member
        /// </summary>
        internal void InstantiateTargetAPIClass()
        {
            // Needs targetAPIType from a successful FindTargetClass, and the type must have a
            // public parameterless constructor; otherwise GetConstructor returns null and the
            // Invoke below throws.
            componentInstanceConstructorInfo = targetAPIType.GetConstructor(Type.EmptyTypes);

            this.componentInstance = componentInstanceConstructorInfo.Invoke(null);
        }

        /// <summary>
        /// Compares a known feature's signature with a member's ToString text token by token. The
        /// candidate must have at least as many tokens and must agree with every required token in
        /// order, while extra trailing candidate tokens are allowed. For example, required
        /// "...ProcessWrapper:System.Int32" tokenizes to ["Int32"] and candidate "Int32
        /// ProcessWrapper()" to ["Int32", "ProcessWrapper"]; 2 is at least 1 and position 0 agrees,
        /// so the two match.
        /// </summary>
        bool AreSignaturesEquivalent(string requiredSignature, string candidateSignature)
        {
            // Null or empty text on either side never matches.
            if (string.IsNullOrEmpty(requiredSignature) || string.IsNullOrEmpty(candidateSignature))
                return false;

            List<string> requiredTokens = TokenizeSignature(requiredSignature);
            List<string> candidateTokens = TokenizeSignature(candidateSignature);

            if (requiredTokens == null || candidateTokens == null)
                return false;

            // Does the type in this list contain *at least* all the methods of those in types's list?
            if (candidateTokens.Count < requiredTokens.Count)
                return false;

            // Make sure they're ordered the same way
            for (int index = 0; index < requiredTokens.Count; index++)
            {
                // Tokens are compared with ordinal, case-sensitive equality; after a difference,
                // only the specific pairs checked below are accepted, and those pair checks ignore
                // case.
                if (candidateTokens[index] != requiredTokens[index])
                {
                    //Hard coding that our "void" return types count as acceptable "empty" return types.
                    if (candidateTokens[index].Equals("void", StringComparison.OrdinalIgnoreCase))
                    {
                        if (requiredTokens[index].Equals("", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                    }

                    // Each of these pair checks lets one specific candidate token stand in for one
                    // specific required token at the same position; any other difference ends the
                    // comparison with false.
                    if (candidateTokens[index].Equals("LwtRuntimeLicenseKey", StringComparison.OrdinalIgnoreCase))
                    {
                        if (requiredTokens[index].Equals("SafeNativeMethods", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                    }

                    if (candidateTokens[index].Equals("WhiteRuntimeLicenseKey", StringComparison.OrdinalIgnoreCase))
                    {
                        if (requiredTokens[index].Equals("LicenseKeyInterop", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                    }

                    if (candidateTokens[index].Equals("BlackRuntimeLicenseKey", StringComparison.OrdinalIgnoreCase))
                    {
                        if (requiredTokens[index].Equals("Black", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                    }
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        ///  function to initialze the missing list
        /// </summary>
        private void InitializeMissingList()
        {
            // Five required features; a type matches only when each one is satisfied by some
            // public member of that type. The number passed first is stored with the signature and
            // plays no part in the matching here. As an example of tokenizing,
            // "Action:System.TypeCode.Int32" contains no separator character, so it reduces to the
            // single token after its last dot, "Int32".
            knownTargetFeatures.Add(new FeatureSpec(0, "SingleImageProcessComponent"));
            knownTargetFeatures.Add(new FeatureSpec(1, "Action:System.TypeCode.Int32"));
            knownTargetFeatures.Add(new FeatureSpec(2, "...ProcessWrapper:System.Int32"));
            knownTargetFeatures.Add(new FeatureSpec(6, "InitializeForStandAloneProcess:void"));
            knownTargetFeatures.Add(new FeatureSpec(7, "RunStandAloneProcess:void"));
        }

        /// <summary>
        /// Marks the first still-unfound known feature whose signature the candidate member
        /// satisfies, and returns whether one was marked. A member satisfies at most one feature
        /// per call, and features already found are skipped, so a later member cannot claim them
        /// again.
        /// </summary>
        bool ExamineFeatureInTypeForMatch(FeatureSpec candidate)
        {
            using (List<FeatureSpec>.Enumerator enumerator = knownTargetFeatures.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    FeatureSpec feature = enumerator.Current;
                    if (!feature.foundInType)
                    {
                        if (AreSignaturesEquivalent(feature.membershipString, candidate.membershipString))
                        {
                            feature.foundInType = true;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Splits on spaces, commas and parentheses, drops empty pieces and keeps only the text
        /// after the last dot of any dotted piece, so namespaces are removed. For example,
        /// "System.IO.Stream Open(System.String, Int32)" becomes ["Stream", "Open", "String",
        /// "Int32"].
        /// </summary>
        List<string> TokenizeSignature(string signature)
        {
            List<string> tokens;
            string[] parts;
            char[] separators;

            //strings space comma parenthesis
            separators = new char[4] { ' ', ',', '(', ')' };
            parts = signature.Split(separators);
            if (parts.Length < 1)
                return null;

            tokens = new List<string>(1);
            foreach (string part in parts)
            {
                if (!string.IsNullOrEmpty(part))
                {
                    // A piece that ends in a dot leaves an empty short name, which is dropped
                    // rather than added.
                    if (part.Contains('.'))
                    {
                        int start = part.LastIndexOf('.') + 1;
                        string shortName = part.Remove(0, start);
                        if (shortName.Length > 0)
                            tokens.Add(shortName);
                    }
                    else
                    {
                        tokens.Add(part);
                    }
                }

            }
            return tokens;
        }

        /// <summary>
        /// Utility function to check if all match features are satisfied.
        /// </summary>
        private bool checkForCompleteMatch()
        {
            // Succeeds only if every known feature has foundInType set. At the first unfound
            // feature, it clears all the flags and returns false, so the next type is judged from
            // scratch.
            using (List<FeatureSpec>.Enumerator enumerator = knownTargetFeatures.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    FeatureSpec feature = enumerator.Current;
                    if (!feature.foundInType)
                    {
                        using (List<FeatureSpec>.Enumerator resetEnumerator = knownTargetFeatures.GetEnumerator())
                        {
                            while (resetEnumerator.MoveNext())
                            {
                                FeatureSpec resetFeature = resetEnumerator.Current;
                                resetFeature.foundInType = false;
                            }
                        }
                        return false;
                    }
                }
            }
            // Once set to true here, isMatchFound is never set back anywhere in this class.
            isMatchFound = true;
            return isMatchFound;
        }

        /// <summary>
        /// Function examines types in the logic module and attempts to find an "IFace Match"
        /// </summary>
        private int ExamineModuleTypes()
        {
            // Walks every loaded module and type of the plugin assembly, skipping a fixed set of
            // names, and feeds the ToString text of each public instance or static member to the
            // feature matcher. A type whose members cover all known features becomes targetAPIType
            // and ends that module's type loop. Module.GetTypes can throw
            // ReflectionTypeLoadException, which stops the whole scan and is logged below.
            try
            {
                // Get the modules in the assembly
                foreach (Module module in this.plugin.GetLoadedModules())
                {

                    // For each module there will be discoverable types. Lets look at them.
                    foreach (Type module_type in module.GetTypes())
                    {
                        string type_name = module_type.Name; // type name
                        // Types with these exact, case-sensitive names are never considered as
                        // candidates.
                        if (String.Equals(type_name, "TokenManager", StringComparison.Ordinal) ||
                            String.Equals(type_name, "Global", StringComparison.Ordinal) ||
                            String.Equals(type_name, "Settings", StringComparison.Ordinal) ||
                            String.Equals(type_name, "SMP_DimensionsWrapper", StringComparison.Ordinal) ||
                            String.Equals(type_name, "SMP_AutoImageManipulationWrapper", StringComparison.Ordinal) ||
                            String.Equals(type_name, "SMP_CropWrapper", StringComparison.Ordinal) ||
                            String.Equals(type_name, "SMP_ResizeWrapper", StringComparison.Ordinal) ||
                            String.Equals(type_name, "SMP_RotateWrapper", StringComparison.Ordinal))
                        {
                            continue;
                        }
                        // find the supported members in this type and check to see if we have a match! :-)
                        BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
                        // Non-public members are not examined, so they cannot help a type match.
                        foreach (MemberInfo memberInfo in module_type.GetMembers(bindingFlags))
                        {
                            // The member's kind and its ToString text, for example "Method" and
                            // "Int32 ProcessWrapper()", go into the candidate spec.
                            FeatureSpec foundFeature = new FeatureSpec(memberInfo.MemberType.ToString(), memberInfo.ToString());
                            ExamineFeatureInTypeForMatch(foundFeature);

                            missingFeatures.Add(foundFeature);
                        }

                        // Look at the completeness of each type
                        if (checkForCompleteMatch())
                        {
                            // The check runs once per type, after all its members; because a
                            // failing type has its flags cleared, matches from different types
                            // never combine.
                            this.targetAPIType = module_type;
                            break;
                        }
                    }
                }
            }
            catch (ReflectionTypeLoadException rtle)
            {
                if (logger != null)
                {
                    int level = 999;
                    string traceMessage = String.Format(CultureInfo.InvariantCulture,
                        "Failed to load requested module members : \"{0}\".",
                        rtle.InnerException.Message);
                    logger.TraceError(level, traceMessage);
                    // After the error line, each entry of LoaderExceptions is traced at
                    // information level.
                    foreach (Exception exception in rtle.LoaderExceptions)
                    {
                        logger.TraceInformation(String.Format(CultureInfo.InvariantCulture,
                            "   Loader exception : \"{0}\"",
                            exception.Message));
                    }
                }

            }
            // Returns the number of member specs gathered so far; FindTargetClass ignores this
            // value and uses isMatchFound.
            return missingFeatures.Count();
        } // ExamineModuleTypes

        /// <summary>
        /// Method that puts image component object serialized data in
        /// Image data request thus passing parameters to simple image ic object
        /// </summary>
        /// <returns>The request data filled from the API object.</returns>
        private PegasusComponentData PopulatePropertiesFromAPIClass(Object objAction, ImageComponentData imageDataRequest)
        {
            // Copies each named property of the Action object back into the request, property for
            // property as InitializeAPIClass writes them. Every property must exist on the
            // object's runtime type, because a missing one makes GetProperty return null and the
            // call throw. Each value must also suit its cast; for example, a boxed Int64 ThreadRef
            // cannot be unboxed as int and throws InvalidCastException.
            if (objAction != null)
            {
                System.Type temp = objAction.GetType();
                if (temp != null)
                {
                    imageDataRequest.DirectoryImage = (String)temp.GetProperty("DirectoryImage").GetValue(objAction, null);
                    imageDataRequest.DirectoryTemp = (String)temp.GetProperty("DirectoryTemp").GetValue(objAction, null);
                    imageDataRequest.ThreadRef = (int)temp.GetProperty("ThreadRef").GetValue(objAction, null);
                    imageDataRequest.ThreadIdentity = (int)temp.GetProperty("ThreadIdentity").GetValue(objAction, null);
                    imageDataRequest.HttpContentType = (String)temp.GetProperty("HttpContentType").GetValue(objAction, null);
                    imageDataRequest.ImageDestinationStream = (Stream)temp.GetProperty("ImageDestinationStream").GetValue(objAction, null);
                    imageDataRequest.ImageSourceStream = (Stream)temp.GetProperty("ImageSourceStream").GetValue(objAction, null);
                    imageDataRequest.ImageRequestUrl = (System.Uri)temp.GetProperty("ImageRequestUrl").GetValue(objAction, null);
                    imageDataRequest.ImageProcessedUrl = (System.Uri)temp.GetProperty("ImageProcessedUrl").GetValue(objAction, null);
                    imageDataRequest.IsVectorOutput = (bool)temp.GetProperty("IsVectorOutput").GetValue(objAction, null);
                    imageDataRequest.ImageThumbnail = (System.Drawing.Size)temp.GetProperty("ImageThumbnail").GetValue(objAction, null);
                    imageDataRequest.ImageQuality = (int)temp.GetProperty("ImageQuality").GetValue(objAction, null);
                    imageDataRequest.PageIndex = (int)temp.GetProperty("PageIndex").GetValue(objAction, null);
                    imageDataRequest.IgContentType = (String)temp.GetProperty("IgContentType").GetValue(objAction, null);
                    imageDataRequest.ImageFormat = (String)temp.GetProperty("ImageFormat").GetValue(objAction, null);
                    imageDataRequest.ImageResolution = (System.Drawing.SizeF)temp.GetProperty("ImageResolution").GetValue(objAction, null);
                    imageDataRequest.ImageBitDepth = (int)temp.GetProperty("ImageBitDepth").GetValue(objAction, null);
                    imageDataRequest.Action = (ImageAction)temp.GetProperty("Action").GetValue(objAction, null);
                    imageDataRequest.ImageCropBox = (System.Drawing.RectangleF)temp.GetProperty("ImageCropBox").GetValue(objAction, null);
                    imageDataRequest.ImageDimensions = (System.Drawing.Size)temp.GetProperty("ImageDimensions").GetValue(objAction, null);
                    imageDataRequest.ImageScale = (double)temp.GetProperty("ImageScale").GetValue(objAction, null);
                    imageDataRequest.QueryOptions = (System.Collections.Specialized.NameValueCollection)temp.GetProperty("QueryOptions").GetValue(objAction, null);
                }
            }
            // Returns the same instance that was passed in, modified in place; a null objAction
            // leaves it untouched.
            return imageDataRequest;
        } // PopulatesPropertiesFromAPIClass

        /// <summary>
        /// Inverse function this sets the object of type imagecomponent
        /// *that WAS obtained* from the caller - in here passed to imageDataRequest (composite object)
        /// *into* the actual IFace class that we wrapped
        /// </summary>
        private void InitializeAPIClass(Object objAction, ImageComponentData imageDataRequest)
        {
            // Pushes every request field into the same-named property of the Action object before
            // ProcessWrapper runs. Each property needs a public setter that accepts the value's
            // type; otherwise SetValue throws ArgumentException.
            if (objAction != null)
            {
                System.Type temp = objAction.GetType();
                if (temp != null)
                {
                    temp.GetProperty("DirectoryImage").SetValue(objAction, imageDataRequest.DirectoryImage, null);
                    temp.GetProperty("DirectoryTemp").SetValue(objAction, imageDataRequest.DirectoryTemp, null);
                    temp.GetProperty("ThreadRef").SetValue(objAction, imageDataRequest.ThreadRef, null);
                    temp.GetProperty("ThreadIdentity").SetValue(objAction, imageDataRequest.ThreadIdentity, null);
                    temp.GetProperty("HttpContentType").SetValue(objAction, imageDataRequest.HttpContentType, null);
                    temp.GetProperty("ImageDestinationStream").SetValue(objAction, imageDataRequest.ImageDestinationStream, null);
                    temp.GetProperty("ImageSourceStream").SetValue(objAction, imageDataRequest.ImageSourceStream, null);
                    temp.GetProperty("ImageRequestUrl").SetValue(objAction, imageDataRequest.ImageRequestUrl, null);
                    temp.GetProperty("ImageProcessedUrl").SetValue(objAction, imageDataRequest.ImageProcessedUrl, null);
                    temp.GetProperty("IsVectorOutput").SetValue(objAction, imageDataRequest.IsVectorOutput, null);
                    temp.GetProperty("ImageThumbnail").SetValue(objAction, imageDataRequest.ImageThumbnail, null);
                    temp.GetProperty("ImageQuality").SetValue(objAction, imageDataRequest.ImageQuality, null);
                    temp.GetProperty("PageIndex").SetValue(objAction, imageDataRequest.PageIndex, null);
                    temp.GetProperty("IgContentType").SetValue(objAction, imageDataRequest.IgContentType, null);
                    temp.GetProperty("ImageFormat").SetValue(objAction, imageDataRequest.ImageFormat, null);
                    temp.GetProperty("ImageResolution").SetValue(objAction, imageDataRequest.ImageResolution, null);
                    temp.GetProperty("ImageBitDepth").SetValue(objAction, imageDataRequest.ImageBitDepth, null);
                    temp.GetProperty("Action").SetValue(objAction, imageDataRequest.Action, null);
                    temp.GetProperty("ImageCropBox").SetValue(objAction, imageDataRequest.ImageCropBox, null);
                    temp.GetProperty("ImageDimensions").SetValue(objAction, imageDataRequest.ImageDimensions, null);
                    temp.GetProperty("ImageScale").SetValue(objAction, imageDataRequest.ImageScale, null);
                    temp.GetProperty("QueryOptions").SetValue(objAction, imageDataRequest.QueryOptions, null);
                }
            }
        } // InitalizesAPiClass


    }

    /// <summary>
    /// Worker that runs the wrapped image component each time it is signalled.
    /// </summary>
    class ImageComponentWorker
    {
        /// <summary>
        /// Supplied by the creator; ExecuteTask sets it to release Run for one task.
        /// </summary>
        private AutoResetEvent startSignal;
        /// <summary>
        /// Owned by this worker. Run sets it after every task, including failed and shutdown ones,
        /// and ExecuteTask waits on it.
        /// </summary>
        private AutoResetEvent doneSignal;
        /// <summary>
        /// Once true, Run leaves its loop after the current pass and ExecuteTask refuses new work;
        /// an exception in a task also sets it.
        /// </summary>
        private bool isShutdown;
        /// <summary>
        /// Raised by Run when it wakes and lowered by ExecuteTask after the done signal, so a
        /// positive value means a task is in flight.
        /// </summary>
        private int pendingCount;
        /// <summary>
        /// Holds the task result: PerformTask's return value, -1 after an exception, or -2 after
        /// shutdown.
        /// </summary>
        private int status;
        private ComponentKind componentKind;
        /// <summary>
        /// Records which settings key supplied the path when CreateComponent resolves an Auto kind,
        /// and chooses which type name is looked up afterwards.
        /// </summary>
        private ComponentKind resolvedKind;
        private TaskCompletedNotifier completedNotifier;
        private int threadRef;
        private int threadIdentity;
        private int poolIndex;
        private IImageComponent component;
        /// <summary>
        /// Plugin path; CreateComponent fills it from configuration when it is null.
        /// </summary>
        private string assemblyPath;

        /// <summary>
        /// Builds the component at once. When CreateComponent returns null, for kind None or any
        /// load failure, the thread reference and licensing flag are not applied, and members that
        /// use component will throw.
        /// </summary>
        internal ImageComponentWorker(AutoResetEvent startSignal, ComponentKind kind, int poolIndex, int threadRef, bool isControlLicensed)
        {
            this.startSignal = startSignal;
            componentKind = kind;
            this.threadRef = threadRef;
            this.poolIndex = poolIndex;
            completedNotifier = new TaskCompletedNotifier();
            this.doneSignal = new AutoResetEvent(false);
            // This runs from the constructor, so assemblyPath is still null and the app settings
            // decide which assembly is loaded.
            component = CreateComponent(kind);
            if (component != null)
            {
                component.ImageDataRequest.ThreadRef = threadRef;
                // Forwarded through reflection to the plugin's IsControlLicensed property; dropped
                // if no plugin type was matched.
                component.IsControlLicensed = isControlLicensed;
            }
        }

        internal PegasusComponentData ImageDataRequest
        {
            get { return component.ImageDataRequest; }
            set { component.ImageDataRequest = value; }
        }

        internal bool IsShutdown
        {
            get { return isShutdown; }
            set { isShutdown = value; }
        }

        internal int ThreadIdentity
        {
            get { return threadIdentity; }
            set
            {
                threadIdentity = value;
                // Also writes the identity into the request, so the plugin receives it on the next
                // copy into the Action object.
                component.ImageDataRequest.ThreadIdentity = value;
            }
        }

        internal int PendingCount
        {
            // Read and written here without locking; Run and ExecuteTask change the count through
            // Interlocked.
            get { return pendingCount; }
            set { pendingCount = value; }
        }

        internal string AssemblyPath
        {
            get { return assemblyPath; }
            set { assemblyPath = value; }
        }

        internal IImageComponent Component
        {
            get { return component; }
            set { component = value; }
        }

        internal int PoolIndex
        {
            get { return poolIndex; }
            set { poolIndex = value; }
        }

        internal int ThreadRef
        {
            get { return threadRef; }
            set { threadRef = value; }
        }

        internal ComponentKind Kind
        {
            get { return componentKind; }
            set { componentKind = value; }
        }

        internal int Status
        {
            // Reflects the last task that Run finished, so read it after ExecuteTask returns true.
            get { return status; }
        }

        internal void AddTaskCompletedHandler(TaskCompletedHandler handler)
        {
            // Handlers are raised on the Run thread after each task, and once more on an abnormal
            // stop.
            completedNotifier.Completed += handler;
        }

        internal void RemoveTaskCompletedHandler(TaskCompletedHandler handler)
        {
            completedNotifier.Completed -= handler;
        }

        internal virtual void OnTaskCompleted(ComponentKind kind, int index, int reference, int identity, int result)
        {
            // Forwards every argument unchanged to the notifier's Raise.
            completedNotifier.Raise(kind, index, reference, identity, result);
        }

        internal virtual void Run()
        {
            // Thread body: blocks on startSignal, runs one task, reports completion and sets
            // doneSignal, and repeats until isShutdown is set. It then shuts the component down
            // and, if it stopped other than through a shutdown wake, reports a final -2 status.
            while (!isShutdown)
            {
                try
                {
                    if (ComponentService.Trace != null)
                    {
                        if (ComponentService.Trace.ShouldTrace(SourceLevels.Verbose))
                        {
                            string waitMessage = string.Format(CultureInfo.InvariantCulture, ResourceStrings.Get(7445), threadIdentity);
                            ComponentService.Trace.TraceInformation(waitMessage);
                        }
                    }
                    // AutoResetEvent lets one wait through per Set and then resets itself.
                    startSignal.WaitOne();
                    // Marks the task as in flight; ExecuteTask decrements the count after the done
                    // signal.
                    Interlocked.Increment(ref pendingCount);
                    if (ComponentService.Trace != null)
                    {
                        if (ComponentService.Trace.ShouldTrace(SourceLevels.Verbose))
                        {
                            string signalMessage = string.Format(CultureInfo.InvariantCulture, ResourceStrings.Get(7564), threadIdentity, pendingCount, componentKind, poolIndex);
                            ComponentService.Trace.TraceInformation(signalMessage);
                        }
                    }
                    // A wake during shutdown runs no task. The break still passes through finally,
                    // so completion is raised with -2 and doneSignal is set for any waiter.
                    if (isShutdown)
                    {
                        status = -2;
                        pendingCount = 0;
                        break;
                    }
                    status = 0;
                    // Returns -1 when the wrapper matched no plugin type.
                    status = component.PerformTask();
                }
                catch (Exception ex)
                {
                    // Any exception in a task stops the worker: the loop exits after finally
                    // reports -1.
                    isShutdown = true;
                    status = -1;
                    if (ComponentService.Trace != null)
                    {
                        int eventId = 1000;
                        string errorMessage = string.Format(CultureInfo.InvariantCulture, ResourceStrings.Get(7808), threadIdentity, ex.Message);
                        if (ex.InnerException != null)
                        {
                            errorMessage += string.Format(CultureInfo.InvariantCulture, ResourceStrings.Get(8010), ex.InnerException.Message);
                        }
                        ComponentService.Trace.TraceError(eventId, errorMessage);
                    }
                }
                finally
                {
                    if (ComponentService.Trace != null)
                    {
                        if (ComponentService.Trace.ShouldTrace(SourceLevels.Verbose))
                        {
                            string doneMessage = string.Format(CultureInfo.InvariantCulture, ResourceStrings.Get(8047), threadIdentity, componentKind, status);
                            ComponentService.Trace.TraceInformation(doneMessage);
                        }
                    }
                    // Runs after every wake, whether the task succeeded, failed or was skipped for
                    // shutdown, so each ExecuteTask waiter receives a completion notice and its
                    // done signal.
                    OnTaskCompleted(componentKind, poolIndex, threadRef, threadIdentity, status);
                    doneSignal.Set();
                }
            }
            if (ComponentService.Trace != null)
            {
                if (ComponentService.Trace.ShouldTrace(SourceLevels.Verbose))
                {
                    string exitMessage = string.Format(CultureInfo.InvariantCulture, ResourceStrings.Get(8223), threadIdentity, status);
                    ComponentService.Trace.TraceInformation(exitMessage);
                }
            }
            try
            {
                // Called once the loop ends, whatever the reason; errors from the component's
                // Shutdown are only traced.
                component.Shutdown();
            }
            catch (Exception ex)
            {
                if (ComponentService.Trace != null)
                {
                    int eventId = 1000;
                    string errorMessage = string.Format(CultureInfo.InvariantCulture, ResourceStrings.Get(8304), threadIdentity, ex.Message);
                    if (ex.InnerException != null)
                    {
                        errorMessage += string.Format(CultureInfo.InvariantCulture, ResourceStrings.Get(8010), ex.InnerException.Message);
                    }
                    ComponentService.Trace.TraceError(eventId, errorMessage);
                }
            }
            // True when the loop ended through an exception (status -1) or when isShutdown was set
            // from outside between tasks, in which case the last task's status is replaced; the
            // shutdown-wake path has already reported -2.
            if (status != -2 && isShutdown)
            {
                status = -2;
                if (ComponentService.Trace != null)
                {
                    if (ComponentService.Trace.ShouldTrace(SourceLevels.Verbose))
                    {
                        string shutdownMessage = string.Format(CultureInfo.InvariantCulture, ResourceStrings.Get(8502), threadIdentity, status);
                        ComponentService.Trace.TraceWarning(shutdownMessage);
                    }
                }
                // This second notice tells listeners that the worker has stopped.
                OnTaskCompleted(componentKind, poolIndex, threadRef, threadIdentity, status);
            }
        }

        /// <summary>
        /// Synchronized takes a lock on this instance, so concurrent callers run their tasks on
        /// this worker one at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal virtual bool ExecuteTask()
        {
            // Polls every 100 ms while a task is still in flight, and returns false as soon as
            // shutdown is seen.
            while (pendingCount > 0)
            {
                if (isShutdown)
                {
                    return false;
                }
                if (ComponentService.Trace != null && ComponentService.Trace.ShouldTrace(SourceLevels.Verbose))
                {
                    string busyMessage = string.Format(CultureInfo.InvariantCulture, ResourceStrings.Get(8623), threadIdentity);
                    ComponentService.Trace.TraceWarning(busyMessage);
                }
                Thread.Sleep(100);
            }
            if (isShutdown)
            {
                return false;
            }
            if (ComponentService.Trace != null && ComponentService.Trace.ShouldTrace(SourceLevels.Verbose))
            {
                string startMessage = string.Format(CultureInfo.InvariantCulture, ResourceStrings.Get(8720), threadIdentity);
                ComponentService.Trace.TraceInformation(startMessage);
            }
            // Hands one task to Run and then blocks, with no timeout, until Run's finally sets
            // doneSignal; until then the lock on this instance stays held.
            startSignal.Set();
            doneSignal.WaitOne();
            // Balances Run's increment; the outcome is available in Status and through the
            // completion handlers.
            Interlocked.Decrement(ref pendingCount);
            if (ComponentService.Trace != null)
            {
                if (ComponentService.Trace.ShouldTrace(SourceLevels.Verbose))
                {
                    string finishedMessage = string.Format(CultureInfo.InvariantCulture, ResourceStrings.Get(8862), threadIdentity, pendingCount);
                    ComponentService.Trace.TraceInformation(finishedMessage);
                }
            }
            // True means a task was handed off and finished, not that it succeeded; check Status
            // for the outcome.
            return true;
        }

        internal virtual int GetWorkerStatus()
        {
            // Reads this worker's shared entry from ComponentService by kind and pool index and
            // refreshes it; the method returns that entry's status, not the local status field,
            // and traces nonzero values.
            WorkerState state = ComponentService.GetWorkerState(componentKind, poolIndex);
            ComponentService.UpdateWorkerState(ref state);
            if (state.Status != 0)
            {
                if (ComponentService.Trace != null)
                {
                    if (ComponentService.Trace.ShouldTrace(SourceLevels.Verbose))
                    {
                        string statusMessage = string.Format(CultureInfo.InvariantCulture, ResourceStrings.Get(9026), threadIdentity, state.Status);
                        ComponentService.Trace.TraceInformation(statusMessage);
                    }
                }
            }
            return state.Status;
        }

        private IImageComponent CreateComponent(ComponentKind kind)
        {
            // Resolves the plugin path, loads the assembly and wraps it. Returns null for kind
            // None, when no type matches all the features, or when any step throws, because every
            // exception is caught and logged below.
            try
            {
                IImageComponent result = null;
                Assembly pluginAssembly = null;
                string setting;
                ImageComponentWrapper wrapper;
                switch (kind)
                {
                    case ComponentKind.Auto:
                        // Auto prefers the first settings key and falls back to the second, and
                        // the key that supplies a value decides resolvedKind.
                        if (assemblyPath == null)
                        {
                            setting = ConfigurationManager.AppSettings[ResourceStrings.Get(5775)];
                            if (!string.IsNullOrEmpty(setting))
                            {
                                // A leading '~' marks an application-relative path, which the
                                // hosting environment maps to a physical path; any other value is
                                // used as given.
                                if (setting[0] == '~')
                                {
                                    assemblyPath = HostingEnvironment.MapPath(setting);
                                }
                                else
                                {
                                    assemblyPath = setting;
                                }
                                resolvedKind = ComponentKind.Custom;
                            }
                            else
                            {
                                setting = ConfigurationManager.AppSettings[ResourceStrings.Get(5752)];
                                if (!string.IsNullOrEmpty(setting))
                                {
                                    if (setting[0] == '~')
                                    {
                                        assemblyPath = HostingEnvironment.MapPath(setting);
                                    }
                                    else if (Path.IsPathRooted(setting))
                                    {
                                        assemblyPath = setting;
                                    }
                                    else
                                    {
                                        // CodeBase is a file URI. Its path part is unescaped, for
                                        // example %20 back to a space, and its directory is joined
                                        // with the setting, so a setting of plugins\x.dll resolves
                                        // to a plugins folder beside this assembly.
                                        string directory = Assembly.GetExecutingAssembly().CodeBase;
                                        UriBuilder uriBuilder = new UriBuilder(directory);
                                        directory = Uri.UnescapeDataString(uriBuilder.Path);
                                        directory = Path.GetDirectoryName(directory);
                                        assemblyPath = Path.Combine(directory, setting);
                                    }
                                    resolvedKind = ComponentKind.Standard;
                                }
                            }
                        }
                        // When neither setting is present, assemblyPath is still null, LoadFrom
                        // throws, and the catch below turns that into a logged null result.
                        pluginAssembly = Assembly.LoadFrom(assemblyPath);
                        if (resolvedKind == ComponentKind.Standard)
                        {
                            pluginAssembly.GetType(ResourceStrings.Get(9184));
                        }
                        else
                        {
                            pluginAssembly.GetType(ResourceStrings.Get(9247));
                        }
                        break;
                    case ComponentKind.Custom:
                        if (assemblyPath == null)
                        {
                            setting = ConfigurationManager.AppSettings[ResourceStrings.Get(5775)];
                            // Custom reads only the first key; without it, assemblyPath becomes
                            // null or empty and loading fails into the catch.
                            if (!string.IsNullOrEmpty(setting) && setting[0] == '~')
                            {
                                assemblyPath = HostingEnvironment.MapPath(setting);
                            }
                            else
                            {
                                assemblyPath = setting;
                            }
                        }
                        pluginAssembly = Assembly.LoadFrom(assemblyPath);
                        pluginAssembly.GetType(ResourceStrings.Get(9247));
                        break;
                    case ComponentKind.None:
                        return null;
                    case ComponentKind.Standard:
                        if (assemblyPath == null)
                        {
                            setting = ConfigurationManager.AppSettings[ResourceStrings.Get(5752)];
                            // Unlike the Auto branch, an empty or missing setting is passed
                            // straight through here and then fails in LoadFrom.
                            if (!string.IsNullOrEmpty(setting) && setting[0] == '~')
                            {
                                assemblyPath = HostingEnvironment.MapPath(setting);
                            }
                            else if (string.IsNullOrEmpty(setting) || Path.IsPathRooted(setting))
                            {
                                assemblyPath = setting;
                            }
                            else
                            {
                                string directory = Assembly.GetExecutingAssembly().CodeBase;
                                UriBuilder uriBuilder = new UriBuilder(directory);
                                directory = Uri.UnescapeDataString(uriBuilder.Path);
                                directory = Path.GetDirectoryName(directory);
                                assemblyPath = Path.Combine(directory, setting);
                            }
                        }
                        pluginAssembly = Assembly.LoadFrom(assemblyPath);
                        pluginAssembly.GetType(ResourceStrings.Get(9184));
                        break;
                }
                // The wrapper scans the assembly, and the target class is instantiated only after
                // a full feature match.
                wrapper = new ImageComponentWrapper(pluginAssembly);
                if (wrapper.FindTargetClass())
                {
                    wrapper.InstantiateTargetAPIClass();
                    result = wrapper.GetObjectWrapper();
                }
                return result;
            }
            catch (Exception ex)
            {
                // Errors go to the default trace logger at critical level, or to the console when
                // no logger exists; either way, the method returns null.
                TraceLogger defaultLogger = TraceLogger.Default;
                if (defaultLogger != null)
                {
                    defaultLogger.TraceCritical(-1, ex.Message);
                }
                else
                {
                    Console.WriteLine(ResourceStrings.Get(9298), ex.Message);
                }
            }
            return null;
        }
    }
}
