// Stand-in for the maker's licence client (outside code that can't be had). No licence server can
// be had, so this stand-in refuses every activation and deactivation, and the program stays
// unlicensed: it holds a licence only as the answer of a server that never gives one.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace SketchmanStudio.ISV
{
    public class LicenseManager
    {
        private static LicenseManager instance;

        public static LicenseManager GetInstance()
        {
            if (instance == null) instance = new LicenseManager();
            return instance;
        }

        /// <summary>
        /// The licence the server granted; while unlicensed an empty one whose license is null.
        /// </summary>
        public LicenseData licenseData { get; private set; } = new LicenseData();

        public bool IsLicensed => licenseData.license != null;

        /// <summary>
        /// Asks the licence server to activate the key on this machine: it refuses.
        /// </summary>
        public static Task<ActivationResponse> Activate(string email, string key, string version, string appCode)
        {
            return Task.FromResult(new ActivationResponse { isSuccess = false, status = ActivationResponse.ResponseStatus.error_key_not_found });
        }

        /// <summary>
        /// Asks the licence server to release this machine's activation: it refuses, so no value.
        /// </summary>
        public static Task<bool?> Deactivate(string key, License license)
        {
            return Task.FromResult<bool?>(null);
        }

        /// <summary>
        /// Asks the licence server to release another machine's activation: it refuses.
        /// </summary>
        public static Task<bool?> Deactivate(string key, ActivationRequest request)
        {
            return Task.FromResult<bool?>(null);
        }

        public string getLicenseKey()
        {
            return licenseData.license?.key?.code;
        }

        public string GetLicenseFilePath()
        {
            return AppFolders.GetDataPath("SketchmanStudio") + "license.dat";
        }

        public void removeLicense()
        {
            AppFolders.DeleteFile(GetLicenseFilePath());
            licenseData = new LicenseData();
        }
    }

    public class LicenseData
    {
        public License license { get; set; }
    }

    public class License
    {
        public LicenseKey key { get; set; }
        public Customer customer { get; set; }
        public string licenseType { get; set; }
        /// <summary>
        /// Unix time in milliseconds.
        /// </summary>
        public long expirationTime { get; set; }
    }

    public class LicenseKey
    {
        public string code { get; set; }
    }

    public class Customer
    {
        public string name { get; set; }
        public string email { get; set; }
    }

    public class ActivationResponse
    {
        public enum ResponseStatus
        {
            success,
            error_key_not_found,
            error_key_expired,
            error_key_has_too_many_activations,
        }

        public bool isSuccess { get; set; }
        public ResponseStatus status { get; set; }
        public List<ActivationItem> activations { get; set; } = new List<ActivationItem>();
    }

    public class ActivationItem
    {
        public string activationId { get; set; }
        public string machineId { get; set; }
        public string machineName { get; set; }
        public string licenseKey { get; set; }
    }

    public class ActivationRequest
    {
        public string activationId { get; set; }
        public string machineId { get; set; }
        public string machineName { get; set; }
    }
}
