/*
 * Drives a wireless unit's JSON web API over HTTP POST, one command per call. Each public method
 * builds a dictionary with a "cmd" key, serializes it, and passes it to SendData, which posts it
 * synchronously and returns the parsed reply as a dynamic object. Login stores the token the unit
 * returns, and later commands send that stored token. Most commands then replace it with the token
 * in their reply, so calls share one token and Login must run before the others.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WirelessLANUnitUtility
{
    class McwWebApiExecutor
    {
        /// <summary>
        /// Result codes the unit reports in the reply's "result" field; Success is another name for
        /// code 0.
        /// </summary>
        public enum McwWebApiResponce
        {
            WirelessBridgeApiResultSuccess = 0,
            Success = WirelessBridgeApiResultSuccess,
            WirelessBridgeApiResultRequestFormatError = 1,
            WirelessBridgeApiResultTokenOrPasswordError = 2,
            WirelessBridgeApiResultTokenExpiredError = 3,
            WirelessBridgeApiResultUnexpedtedError = 99,
        }
        /// <summary>
        /// Host part substituted into the URL template from settings on every request.
        /// </summary>
        private string ipAddress;
        /// <summary>
        /// Session token sent with each command after Login; it stays null until Login succeeds.
        /// </summary>
        private string token;

        public McwWebApiExecutor(string _ipAddress = "192.168.10.1")
        {
            ipAddress = _ipAddress;
        }
        /// <summary>
        /// Posts the JSON and blocks until the reply arrives or the 30-second timeout expires, then
        /// returns the parsed body. Because the work runs in Task.Run and is awaited with Wait, a
        /// network or timeout failure reaches the caller wrapped in an AggregateException.
        /// </summary>
        private dynamic SendData(string json)
        {
            var httpContent = new StringContent(json, Encoding.UTF8, "application/json");
            var task = System.Threading.Tasks.Task.Run(async () =>
            {
                HttpClient httpClient = new HttpClient();
                httpClient.Timeout = System.TimeSpan.FromMilliseconds(30000);
                try
                {
                    // The settings value is a format string whose placeholder receives the IP
                    // address.
                    var res = await httpClient.PostAsync(string.Format(Properties.Settings.Default.McwWebApiUrl, ipAddress), httpContent);
                    // A non-JSON body makes deserialization throw, and an empty body yields null,
                    // which every caller turns into an exception.
                    return (dynamic)JsonConvert.DeserializeObject(await res.Content.ReadAsStringAsync());
                }
                catch (Exception)
                {
                    throw;
                }
            });
            task.Wait();
            return task.Result;
        }
        /// <summary>
        /// Starts a session and keeps the returned token for every later command.
        /// </summary>
        public McwWebApiResponce Login()
        {
            var json = JsonConvert.SerializeObject(new Dictionary<string, object>()
            {
                { "cmd", "login"},
                { "password", "public"},
            }, Formatting.Indented);
            var responce = SendData(json);
            if (responce == null)
            {
                throw new Exception();
            }
            token = (string)responce.token;
            // The numeric result is cast straight to the enum, so a code not listed there still
            // comes back as a plain number.
            return (McwWebApiResponce)responce.result;
        }

        /// <summary>
        /// Sends the current token and returns the result; the stored token is left as it was.
        /// </summary>
        public McwWebApiResponce Logout()
        {
            var json = JsonConvert.SerializeObject(new Dictionary<string, object>()
            {
                { "cmd", "logout"},
                { "token", this.token },
            }, Formatting.Indented);
            var responce = SendData(json);
            if (responce == null)
            {
                throw new Exception();
            }
            return (McwWebApiResponce)responce.result;
        }

        /// <summary>
        /// Returns the whole parsed reply rather than just the result code, so callers read status
        /// fields from it directly, and the token it carries replaces the stored one.
        /// </summary>
        public dynamic GetStatus()
        {
            var json = JsonConvert.SerializeObject(new Dictionary<string, object>()
            {
                { "cmd", "get_status"},
                { "token", this.token },
            }, Formatting.Indented);
            var responce = SendData(json);
            if (responce == null)
            {
                throw new Exception();
            }
            token = (string)responce.token;
            return responce;
        }

        /// <summary>
        /// Sends uplink network credentials and timing, then adopts the token from the reply.
        /// </summary>
        public McwWebApiResponce SetUplink(string ssid, string password, bool dhcpTimeoutSetting, int waitingTime)
        {
            var json = JsonConvert.SerializeObject(new Dictionary<string, object>()
            {
                { "cmd", "set_uplink" },
                { "ssid", ssid },
                { "password", password },
                { "dhcp_timeout_setting", dhcpTimeoutSetting },
                { "waiting_time", waitingTime },
                { "token", token },
            }, Formatting.Indented);
            var responce = SendData(json);
            if (responce == null)
            {
                throw new Exception();
            }
            token = (string)responce.token;
            return (McwWebApiResponce)responce.result;
        }

        /// <summary>
        /// Maps the flag onto the unit's inverted code: true sends apply_setting 0, false sends 1.
        /// </summary>
        public McwWebApiResponce Apply(bool applySetting = true)
        {
            var ApplySetting = 0;
            if (!applySetting)
            {
                ApplySetting = 1;
            }
            var json = JsonConvert.SerializeObject(new Dictionary<string, object>()
            {
                { "cmd", "apply" },
                { "apply_setting", ApplySetting },
                { "token", token },
            }, Formatting.Indented);
            var responce = SendData(json);
            if (responce == null)
            {
                throw new Exception();
            }
            token = (string)responce.token;
            return (McwWebApiResponce)responce.result;
        }
        /// <summary>
        /// Asks the unit to restore defaults; like Logout, it does not update the stored token from
        /// the reply.
        /// </summary>
        public McwWebApiResponce SetDefault()
        {
            var json = JsonConvert.SerializeObject(new Dictionary<string, object>()
            {
                { "cmd", "set_default" },
                { "token", token },
            }, Formatting.Indented);
            var responce = SendData(json);
            if (responce == null)
            {
                throw new Exception();
            }
            return (McwWebApiResponce)responce.result;
        }

        /// <summary>
        /// Serializes every address field even when empty, so the unit always receives the complete
        /// set of keys.
        /// </summary>
        public McwWebApiResponce SetDHCP(bool dhcp, bool dhcpType, string ip = "", string netMask = "", string gateWay = "", string dns = "", string start_client_ip_range = "", string end_client_ip_range = "")
        {
            var json = JsonConvert.SerializeObject(new Dictionary<string, object>()
            {
                { "cmd", "set_dhcp"},
                { "enable", dhcp },
                { "type", dhcpType },
                { "ip", ip },
                { "mask", netMask },
                { "gw", gateWay },
                { "dns", dns },
                { "ip_start", start_client_ip_range },
                { "ip_end", end_client_ip_range },
                { "token", token },
            }, Formatting.Indented);
            var responce = SendData(json);
            if (responce == null)
            {
                throw new Exception();
            }

            token = (string)responce.token;
            return (McwWebApiResponce)responce.result;
        }
        /// <summary>
        /// Forwards downlink radio and security settings as given, without checking their values,
        /// then adopts the returned token.
        /// </summary>
        public McwWebApiResponce SetDownlink(bool band, string ssid, int channel, int bw, int encrypt, int wep, int wep_key_type, int cipher, string password)
        {
            var json = JsonConvert.SerializeObject(new Dictionary<string, object>()
            {
                { "cmd", "set_downlink" },
                { "band", band},
                { "ssid", ssid},
                { "channel", channel},
                { "bw", bw},
                { "encrypt", encrypt },
                { "wep", wep },
                { "wep_key_type", wep_key_type },
                { "cipher", cipher },
                { "password", password },
                { "token", token }
            }, Formatting.Indented);
            var responce = SendData(json);
            if (responce == null)
            {
                throw new Exception();
            }
            token = (string)responce.token;
            return (McwWebApiResponce)responce.result;
        }
    }
}
