// Stand-in for the Windows Runtime: the app's package, its launch and suspension, and the Store,
// which answers unpaid.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Windows.Foundation;
using Windows.Storage;

namespace Windows.ApplicationModel
{
    public static class DesignMode
    {
        public static bool DesignModeEnabled { get { return false; } }
    }

    /// <summary>
    /// The package is the running app: its output folder and its entry assembly.
    /// </summary>
    public sealed class Package
    {
        private static readonly Package _current = new Package();

        public static Package Current { get { return _current; } }

        private static Assembly App { get { return Assembly.GetEntryAssembly() ?? typeof(Package).Assembly; } }

        public StorageFolder InstalledLocation { get { return new StorageFolder(AppContext.BaseDirectory); } }

        public PackageId Id { get { return new PackageId { FamilyName = App.GetName().Name }; } }

        public string DisplayName
        {
            get
            {
                var title = App.GetCustomAttribute<AssemblyTitleAttribute>();
                return title != null ? title.Title : App.GetName().Name;
            }
        }

        /// <summary>
        /// The app's manifest, AppxManifest.xml in its installed location; null when it has none.
        /// </summary>
        internal static XDocument Manifest
        {
            get
            {
                var path = Path.Combine(AppContext.BaseDirectory, "AppxManifest.xml");
                return File.Exists(path) ? XDocument.Load(path) : null;
            }
        }
    }

    public sealed class PackageId
    {
        public string FamilyName { get; internal set; }
    }

    public sealed class SuspendingEventArgs { }
}

namespace Windows.ApplicationModel.Activation
{
    public sealed class LaunchActivatedEventArgs
    {
        internal LaunchActivatedEventArgs(string arguments) { Arguments = arguments; }

        public string Arguments { get; private set; }
    }
}

namespace Windows.ApplicationModel.Store
{
    /// <summary>
    /// Every licence is inactive; only a test may make one active.
    /// </summary>
    public sealed class LicenseInformation
    {
        private readonly ProductLicenses _productLicenses = new ProductLicenses();

        public ProductLicenses ProductLicenses { get { return _productLicenses; } }
    }

    public sealed class ProductLicenses
    {
        private readonly ConcurrentDictionary<string, ProductLicense> _licenses = new ConcurrentDictionary<string, ProductLicense>();

        public ProductLicense this[string productId]
        {
            // An unknown product id gets a new, inactive licence here, where the Windows
            // dictionary throws.
            get { return _licenses.GetOrAdd(productId, id => new ProductLicense()); }
        }
    }

    public sealed class ProductLicense
    {
        public bool IsActive { get; internal set; }
    }

    public static class CurrentApp
    {
        private static readonly LicenseInformation _licenseInformation = new LicenseInformation();

        /// <summary>
        /// The Store's id of the app: the PhoneProductId its manifest declares, else empty.
        /// </summary>
        public static Guid AppId
        {
            get
            {
                var manifest = Package.Manifest;
                var identity = manifest == null ? null : manifest.Descendants().FirstOrDefault(e => e.Name.LocalName == "PhoneIdentity");
                return identity == null ? Guid.Empty : Guid.Parse((string)identity.Attribute("PhoneProductId"));
            }
        }

        public static LicenseInformation LicenseInformation { get { return _licenseInformation; } }

        public static IAsyncOperation<string> RequestProductPurchaseAsync(string productId, bool includeReceipt)
        {
            // includeReceipt is ignored and no Store dialog appears: the stub prints the request
            // and completes with an empty string, leaving the licence inactive, whereas the Store
            // asks the user and can return a receipt.
            return Purchase(productId);
        }

        internal static IAsyncOperation<string> Purchase(string productId)
        {
            Console.WriteLine("[store] purchase of " + productId + " requested: not paid");
            return AsyncOperation<string>.Run(() => "");
        }
    }

    public static class CurrentAppSimulator
    {
        private static readonly LicenseInformation _licenseInformation = new LicenseInformation();

        public static LicenseInformation LicenseInformation { get { return _licenseInformation; } }

        public static IAsyncOperation<string> RequestProductPurchaseAsync(string productId, bool includeReceipt)
        {
            return CurrentApp.Purchase(productId);
        }

        /// <summary>
        /// Takes the simulator's file and keeps every licence inactive.
        /// </summary>
        public static IAsyncAction ReloadSimulatorAsync(StorageFile simulatorSettingsFile)
        {
            // The settings file is ignored, so licences stay as they were; the real simulator
            // loads its licence and listing data from that file.
            return AsyncOperation<object>.Run(() => null);
        }
    }
}
