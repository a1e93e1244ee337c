/*
 * Tests Config, the credential cipher, and GatewayLegacy's request parameters and cookie reading
 * through the process-wide site settings. ConfigFor stores the "device" setting before building a
 * Config, so each test sets it first.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;
using Xunit;

// The site settings are one store for the process, so every test that uses them is in this class,
// whose tests run one after another.
public class FrameworkTests
{
    static Config ConfigFor(string device)
    {
        IsolatedStorageSettings site = IsolatedStorageSettings.SiteSettings;
        // Remove comes first because Add throws when the key is already stored; removing an absent
        // key only returns false.
        site.Remove("device");
        site.Add("device", device);
        return new Config();
    }

    [Fact]
    public void StoredCredentialsDecryptToWhatWasEncrypted()
    {
        Config config = ConfigFor("0");
        // The checks show that encryption changes the text, gives the same output for the same
        // input and key, and decrypts back.
        string stored = ASECryptography.Encrypt("viewer@example.com", config.CRYPTOGRAPHY_KEY);

        Assert.NotEqual("viewer@example.com", stored);
        Assert.Equal(stored, ASECryptography.Encrypt("viewer@example.com", config.CRYPTOGRAPHY_KEY));
        Assert.Equal("viewer@example.com", ASECryptography.Decrypt(stored, config.CRYPTOGRAPHY_KEY));
    }

    [Fact]
    public void DeviceSettingChoosesServiceAddresses()
    {
        // Device "1" picks one set of service hosts; "0" and an empty value both give the other.
        Assert.Equal("http://apidev.vod.example/v1/user/login", ConfigFor("1").LOGIN_ADDR);
        Assert.Equal("http://logdev.vod.example/v1/watch", ConfigFor("1").VIEWING_LOG);
        Assert.Equal("https://api.vod.example/v1/user/login", ConfigFor("0").LOGIN_ADDR);
        Assert.Equal("https://api.vod.example/v1/media/stream/info", ConfigFor("").REALTIME_CONTENT_VIEWING_INFO);
    }

    [Fact]
    public void CommonParametersTakeCallerKeysAndJoinAsQuery()
    {
        ConfigFor("0");
        GatewayLegacy legacy = new GatewayLegacy();
        Dictionary<string, string> parameters = legacy.SetCommonParameter();
        parameters.Add("userId", "a%40b");
        // Every key that a caller adds must be free.
        foreach (string key in new[] { "mediaCode", "relateMediaCode", "vodType", "logType", "playerType", "streamType",
            "streamCode", "authType", "prerollYN", "totalPlayTime", "lastPlayTime", "pocType", "cpuCore", "cpuClockSpeed",
            "deviceName", "cpuLoad", "userNo", "loginIp", "rssi", "ssid", "password", "loginType", "userType", "token",
            "noCache", "drmKey", "deviceId", "pageNo", "pageSize", "contentType", "order", "productPackageCode" }) {
            // Add throws on a duplicate key, so this fails if a common parameter already uses one
            // of these names.
            parameters.Add(key, "");
        }

        // Pairs join as key=value with "&" in insertion order, common keys first; values are not
        // encoded again, so a%40b stays.
        Assert.StartsWith("apiKey=YOUR_API_KEY&screenCode=CSSD0100&networkCode=CSND0900&osCode=CSOD0900&teleCode=CSCD0900&userId=a%40b&mediaCode=&",
            legacy.GetParameterResult(parameters));
        // Each call returns a fresh dictionary, so keys added by one caller don't carry over.
        Assert.False(legacy.SetCommonParameter().ContainsKey("userId"));
    }

    [Fact]
    public void LoginCookiesAreReadAsLogInPageStoresThem()
    {
        ConfigFor("0");
        IsolatedStorageSettings site = IsolatedStorageSettings.SiteSettings;
        GatewayLegacy legacy = new GatewayLegacy();
        site.Remove("CookieExCookies");
        // With no stored cookie string the result is null, not an empty dictionary.
        Assert.Null(legacy.GetCookieInfo());

        site.Add("CookieExCookies", "cs=screenCode%3DCSSD0100%3BnetworkCode%3DCSND0900%3BosCode%3DCSOD0900%3BteleCode%3DCSCD0900"
            + "|_talrotor_token=dG9rZW4%3D|login_onetime_www_welberix=Y|TSID=2f8df1fb75e251505d39f155c781d08a");
        // The string splits on "|" into cookies; keys keep their stored order and values stay
        // URL-encoded.
        Dictionary<string, string> cookies = legacy.GetCookieInfo();

        Assert.Equal(new[] { "cs", "_talrotor_token", "login_onetime_www_welberix", "TSID" }, cookies.Keys);
        Assert.Equal("screenCode%3DCSSD0100%3BnetworkCode%3DCSND0900%3BosCode%3DCSOD0900%3BteleCode%3DCSCD0900", cookies["cs"]);
        Assert.Equal("dG9rZW4%3D", cookies["_talrotor_token"]);
    }
}
