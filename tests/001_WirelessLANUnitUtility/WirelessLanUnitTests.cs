using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using WirelessLANUnitUtility;
using Xunit;
using Response = WirelessLANUnitUtility.McwWebApiExecutor.McwWebApiResponce;
using Settings = WirelessLANUnitUtility.Properties.Settings;

namespace Tests.Part001
{
    public class WirelessLanUnitTests
    {
        [Fact]
        public void SearchSendsARequestPerRoundAndReadsEachReply()
        {
            // Port 0 lets the system pick a free loopback port, and McwSearchPort is then set to
            // whatever port it got.
            using (var unit = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                Settings.Default["McwSearchAddress"] = "127.0.0.1";
                Settings.Default["McwSearchPort"] = ((IPEndPoint)unit.Client.LocalEndPoint).Port;
                // One 300-byte reply is reused for every answer; the asserts expect the unit's
                // address from the four bytes at offset 88 and its version from the ASCII text at
                // offset 140.
                var reply = new byte[300];
                new byte[] { 192, 168, 1, 50 }.CopyTo(reply, 88);
                Encoding.ASCII.GetBytes("1.2.0").CopyTo(reply, 140);
                Task.Run(() =>
                {
                    // Each Receive fills from with the sender's endpoint, so the answers go back
                    // to the search's socket; the loop ends when Receive throws, which happens
                    // once the using block disposes the client.
                    for (var from = new IPEndPoint(IPAddress.Any, 0); ;)
                    {
                        try { unit.Receive(ref from); } catch (Exception) { return; }
                        // Four units answer each request; their MAC addresses differ in the last byte.
                        for (byte last = 0; last < 4; last++)
                        {
                            // The asserts read the six-byte MAC from offset 78; only its last byte
                            // changes, giving 001162AABB00 to 001162AABB03.
                            new byte[] { 0x00, 0x11, 0x62, 0xAA, 0xBB, last }.CopyTo(reply, 78);
                            unit.Send(reply, reply.Length, from);
                        }
                    }
                });

                // The per-address search that GetMcwPortInfo runs for each adapter (Mono cannot
                // list adapters' address states), here from the loopback address.
                var search = typeof(McwDiscoverer).GetMethod("DiscoveryMcw", BindingFlags.NonPublic | BindingFlags.Static);
                var found = (McwPortInfo[])search.Invoke(null, new object[] { IPAddress.Loopback, 1500 });

                // Distinct drops the repeats that arrive when the search sends more than one
                // request, since every request gets all four answers again; OrderBy removes any
                // dependence on arrival order.
                Assert.Equal(new[] { "001162AABB00", "001162AABB01", "001162AABB02", "001162AABB03" },
                             found.Select(info => info.PhysicalAddress.ToString()).Distinct().OrderBy(mac => mac));
                Assert.All(found, info => Assert.Equal("192.168.1.50", info.IPAddress.ToString()));
                Assert.All(found, info => Assert.Equal("1.2.0", info.Version));
            }
        }

        [Fact]
        public void CommandsCarryTheLatestTokenAndTheInvertedApplyFlag()
        {
            using (var unit = new FakeUnit())
            {
                Settings.Default["McwWebApiUrl"] = unit.Url;
                var executor = new McwWebApiExecutor("127.0.0.1");

                // FakeUnit's default reply counts requests after adding each one, so login gets
                // t1, set_uplink t2, apply t3 and logout t4.
                Assert.Equal(Response.Success, executor.Login());
                Assert.Equal(Response.Success, executor.SetUplink("office", "secret", true, 3000));
                Assert.Equal(Response.Success, executor.Apply(true));
                Assert.Equal(Response.Success, executor.Logout());

                var r = unit.Requests;
                Assert.Equal(new[] { "login", "set_uplink", "apply", "logout" }, r.Select(x => (string)x["cmd"]));
                // Login with no argument is expected to send the password public.
                Assert.Equal("public", (string)r[0]["password"]);
                Assert.Equal("office", (string)r[1]["ssid"]);
                // Each command should carry the token from the reply before it: t1 from login
                // here, and t3 from apply on logout below.
                Assert.Equal("t1", (string)r[1]["token"]);
                // Apply(true) is expected to send apply_setting 0, so the flag goes out inverted.
                Assert.Equal(0, (int)r[2]["apply_setting"]);
                Assert.Equal("t3", (string)r[3]["token"]);
            }
        }

        [Fact]
        public void ErrorCodesComeBackAndAnEmptyReplyThrows()
        {
            using (var unit = new FakeUnit())
            {
                Settings.Default["McwWebApiUrl"] = unit.Url;
                var executor = new McwWebApiExecutor("127.0.0.1");

                // The reply decides the result code: result 2 is expected to map to the token or
                // password error.
                unit.Reply = r => "{\"result\":2,\"token\":null}";
                Assert.Equal(Response.WirelessBridgeApiResultTokenOrPasswordError, executor.Login());
                unit.Reply = r => "{\"result\":1,\"token\":\"x\"}";
                // Result 1 is expected to map to the request format error.
                Assert.Equal(Response.WirelessBridgeApiResultRequestFormatError, executor.SetDHCP(false, false, "10.0.0.300"));

                // A null Reply makes FakeUnit send an empty body, and the executor is expected to
                // throw rather than return a code.
                unit.Reply = r => null;
                Assert.ThrowsAny<Exception>(() => executor.SetDefault());
            }
        }

        [Fact]
        public void SsidRuleRejectsForbiddenCharactersByPosition()
        {
            // '?' is rejected anywhere, '#' only as the first character and a space only as the
            // last, so "a#b c" passes because both sit in the middle.
            Assert.True(McwPortInfo.ContainsSsidForbiddenChars("ab?c"));
            Assert.True(McwPortInfo.ContainsSsidForbiddenChars("#abc"));
            Assert.True(McwPortInfo.ContainsSsidForbiddenChars("abc "));
            Assert.False(McwPortInfo.ContainsSsidForbiddenChars("a#b c"));
            // An empty SSID has no forbidden character, but null throws ArgumentNullException.
            Assert.False(McwPortInfo.ContainsSsidForbiddenChars(""));
            Assert.Throws<ArgumentNullException>(() => McwPortInfo.ContainsSsidForbiddenChars(null));
        }
    }
}
