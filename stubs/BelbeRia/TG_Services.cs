// Stand-in for the BelbeRia game portal SDK (TG_Services: device pairing, login, cloud save, stats, achievements, profile):
// in process, no network; what it is sent is kept in JSON files in the folder named by TIMECLICKERS_PORTAL (default ./portal).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using BelbeRia.Gaia;

namespace BelbeRia.Gaia
{
    public class TG_Response
    {
        public bool success;
        public string error = string.Empty;
    }
}

namespace BelbeRia
{
    public class TG_GetPairCodeResponse : TG_Response { public string pairCode = string.Empty; }
    public class TG_AuthenticateResponse : TG_Response { }
    public class TG_ProfileResponse : TG_Response { public string userName = string.Empty; public UnityEngine.Texture2D avatar; }
    public class TG_CloudLoadResponse : TG_Response { public string version = string.Empty; public string data = string.Empty; }

    // Every call is a coroutine that fills its response at once; callers `yield return StartCoroutine(...)` it.
    public static class TG_Services
    {
        // Stand-in switch for the host and tests: false answers every call as if the portal were down.
        public static bool Reachable = true;

        const string ACCOUNT = "Player";    // the portal user who enters the pair codes
        static string account;              // account logged in by this run

        public static bool IsConnected { get { return account != null; } }
        public static bool IsPaired { get { return account != null; } }

        public static void Reset()
        {
            account = null;
            Reachable = true;
        }

        public static class Authenticate
        {
            public static IEnumerator GetPairCode(string deviceName, string deviceGuid, TG_GetPairCodeResponse r)
            {
                if (Answer(r))
                {
                    var codes = Read<Dictionary<string, PairCode>>("pair_codes.json");
                    string code;
                    do { code = NewCode(); } while (codes.ContainsKey(code));
                    codes[code] = new PairCode { deviceName = deviceName, deviceGuid = deviceGuid };
                    Write("pair_codes.json", codes, r);
                    r.pairCode = code;
                }
                yield break;
            }

            // Pairs the device to the account, only for a pair code this portal issued to that device.
            public static IEnumerator Device(string pairCode, string deviceGuid, TG_AuthenticateResponse r)
            {
                if (Answer(r))
                {
                    var codes = Read<Dictionary<string, PairCode>>("pair_codes.json");
                    PairCode issued;
                    if (!codes.TryGetValue(pairCode ?? string.Empty, out issued) || issued.deviceGuid != deviceGuid)
                    {
                        Fail(r, "Unknown pair code");
                    }
                    else
                    {
                        codes.Remove(pairCode);
                        Write("pair_codes.json", codes, r);
                        var devices = Read<Dictionary<string, PairedDevice>>("devices.json");
                        devices[deviceGuid] = new PairedDevice { deviceName = issued.deviceName, pairCode = pairCode, account = ACCOUNT };
                        Write("devices.json", devices, r);
                        account = ACCOUNT;
                    }
                }
                yield break;
            }

            // Logs in a device paired earlier.
            public static IEnumerator Login(string pairCode, string deviceGuid, TG_AuthenticateResponse r)
            {
                account = null;
                if (Answer(r))
                {
                    PairedDevice device;
                    if (Read<Dictionary<string, PairedDevice>>("devices.json").TryGetValue(deviceGuid ?? string.Empty, out device) && device.pairCode == pairCode)
                        account = device.account;
                    else
                        Fail(r, "Device not paired");
                }
                yield break;
            }
        }

        public static class Profile
        {
            // The stand-in's accounts have a name and no picture (avatar stays null).
            public static IEnumerator Get(TG_ProfileResponse r)
            {
                if (LoggedIn(r))
                    r.userName = account;
                yield break;
            }
        }

        public static class CloudSave
        {
            // Keeps the newest save: an older version is only taken when forced.
            public static IEnumerator Save(string version, string data, bool force, TG_Response r)
            {
                if (LoggedIn(r))
                {
                    var save = Read<SaveFile>(AccountFile("save.json"));
                    if (force || save.data == string.Empty || Version.Parse(version) >= Version.Parse(save.version))
                        Write(AccountFile("save.json"), new SaveFile { version = version, data = data }, r);
                }
                yield break;
            }

            public static IEnumerator Load(TG_CloudLoadResponse r)
            {
                if (LoggedIn(r))
                {
                    var save = Read<SaveFile>(AccountFile("save.json"));
                    r.version = save.version;
                    r.data = save.data;
                }
                yield break;
            }
        }

        public static class Stats
        {
            public static IEnumerator Submit(string statName, long value, TG_Response r)
            {
                if (LoggedIn(r))
                {
                    var stats = Read<Dictionary<string, long>>(AccountFile("stats.json"));
                    stats[statName] = value;
                    Write(AccountFile("stats.json"), stats, r);
                }
                yield break;
            }
        }

        public static class Achievements
        {
            public static IEnumerator Unlock(string achievementName, TG_Response r)
            {
                if (LoggedIn(r))
                {
                    var unlocked = Read<List<string>>(AccountFile("achievements.json"));
                    if (!unlocked.Contains(achievementName))
                    {
                        unlocked.Add(achievementName);
                        Write(AccountFile("achievements.json"), unlocked, r);
                    }
                }
                yield break;
            }
        }

        class PairCode { public string deviceName; public string deviceGuid; }
        class PairedDevice { public string deviceName; public string pairCode; public string account; }
        class SaveFile { public string version = "0.0"; public string data = string.Empty; }

        static readonly Random random = new Random();
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        static string NewCode()
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            char[] code = new char[6];
            for (int i = 0; i < code.Length; i++)
                code[i] = chars[random.Next(chars.Length)];
            return new string(code);
        }

        static bool Answer(TG_Response r)
        {
            r.success = Reachable;
            if (!Reachable)
                r.error = "Portal not reachable";
            return r.success;
        }

        static bool LoggedIn(TG_Response r)
        {
            if (Answer(r) && account == null)
                Fail(r, "Not logged in");
            return r.success;
        }

        static void Fail(TG_Response r, string error)
        {
            r.success = false;
            r.error = error;
        }

        static string Folder()
        {
            string folder = Environment.GetEnvironmentVariable("TIMECLICKERS_PORTAL");
            return string.IsNullOrEmpty(folder) ? "portal" : folder;
        }

        static string AccountFile(string name)
        {
            return Path.Combine("accounts", account, name);
        }

        static T Read<T>(string file) where T : new()
        {
            string path = Path.Combine(Folder(), file);
            return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), options) : new T();
        }

        // A write that the portal can't store fails the request, as an unreachable portal does.
        static void Write<T>(string file, T value, TG_Response r)
        {
            string path = Path.Combine(Folder(), file);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonSerializer.Serialize(value, options));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Fail(r, "Portal could not store " + file);
            }
        }
    }
}
