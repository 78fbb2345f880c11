/*
 * Exercises WinINETProxyInfo in two ways: reading the user's proxy settings, which here come from
 * environment variables, and resolving a proxy for a URL. Resolution runs a proxy auto-config
 * script, fetched over HTTP from a local listener or from a file URI, or else uses auto-detection.
 * The failing cases assert false together with a specific error code.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Box.GlobalLibrary;
using Xunit;

namespace Box.GlobalLibrary.Tests
{
    // These run through the winhttp.dll stand-in in stubs/, which the test command puts on
    // LD_LIBRARY_PATH.
    public class ProxyTests
    {
        /// <summary>
        /// Hosts under .internal.test get DIRECT and every other host gets two proxies, then
        /// DIRECT.
        /// </summary>
        private const string Script = "function FindProxyForURL(url, host) {\n"
            + "  if (dnsDomainIs(host, '.internal.test')) return 'DIRECT';\n"
            + "  return 'PROXY one.test:8080; PROXY two.test:3128; DIRECT';\n}\n";

        [Fact]
        public void ProxySettingsComeFromTheUsersEnvironment()
        {
            Environment.SetEnvironmentVariable("http_proxy", "http://proxy.test:8080");
            Environment.SetEnvironmentVariable("no_proxy", "localhost,.internal.test");
            Environment.SetEnvironmentVariable("auto_proxy", "http://127.0.0.1/proxy.pac");
            Environment.SetEnvironmentVariable("auto_detect", "1");
            try
            {
                bool autoDetect;
                string autoConfigUrl, proxy, proxyBypass;
                int errorCode;
                Assert.True(WinINETProxyInfo.GetProxyConfig(out autoDetect, out autoConfigUrl, out proxy, out proxyBypass, out errorCode));
                Assert.True(autoDetect);
                Assert.Equal("http://127.0.0.1/proxy.pac", autoConfigUrl);
                Assert.Equal("http://proxy.test:8080", proxy);
                Assert.Equal("localhost,.internal.test", proxyBypass);
            }
            finally
            {
                // Setting each variable to null removes it, so later tests do not see these
                // settings.
                foreach (string name in new[] { "http_proxy", "no_proxy", "auto_proxy", "auto_detect" })
                {
                    Environment.SetEnvironmentVariable(name, null);
                }
            }
        }

        [Fact]
        public void ConfigurationScriptPicksTheProxyForAUrl()
        {
            // Port 0 makes the system pick a free port, which is read and then released for
            // HttpListener to take.
            TcpListener port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            using (HttpListener server = new HttpListener())
            {
                server.Prefixes.Add(prefix);
                server.Start();
                Task.Run(() =>
                {
                    // Serves the same script body for two requests, the number of resolutions
                    // below, whatever the path.
                    for (int served = 0; served < 2; served++)
                    {
                        HttpListenerContext context = server.GetContext();
                        byte[] body = Encoding.UTF8.GetBytes(Script);
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });

                string proxy;
                int errorCode;
                Assert.True(WinINETProxyInfo.GetDynamicProxy(false, prefix + "proxy.pac", "https://www.example.com/a", out proxy, out errorCode));
                // The "PROXY " prefixes and the trailing DIRECT are dropped, and the two hosts are
                // joined with ";".
                Assert.Equal("one.test:8080;two.test:3128", proxy);
                Assert.True(WinINETProxyInfo.GetDynamicProxy(false, prefix + "proxy.pac", "http://wiki.internal.test/", out proxy, out errorCode));
                // DIRECT gives a null proxy with success and error code 0.
                Assert.Null(proxy);
                Assert.Equal(0, errorCode);
            }
        }

        [Fact]
        public void AutoDetectWithNoWpadHostFails()
        {
            string proxy;
            int errorCode;
            // Auto-detection with no script URL fails here, and the code is compared exactly.
            Assert.False(WinINETProxyInfo.GetDynamicProxy(true, null, "http://www.example.com/", out proxy, out errorCode));
            Assert.Equal(12180, errorCode);
        }

        [Fact]
        public void ScriptThatDoesNotParseFails()
        {
            string script = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pac");
            // The script stops inside a string literal, so it cannot parse; it is passed as a file
            // URI.
            File.WriteAllText(script, "function FindProxyForURL(url, host) { return 'PROXY");

            string proxy;
            int errorCode;
            Assert.False(WinINETProxyInfo.GetDynamicProxy(false, new Uri(script).AbsoluteUri, "http://www.example.com/", out proxy, out errorCode));
            Assert.Equal(12166, errorCode);
        }
    }
}
