/*
 * Reads the current user's Internet Explorer proxy settings and resolves the proxy for a given
 * URL, calling the native WinHTTP API through P/Invoke. GetProxyConfig returns the stored
 * settings. Its autoDetect and autoConfigUrl outputs have the same form as the first two inputs of
 * GetDynamicProxy, which runs automatic discovery or the auto-config script for one URL. Both
 * methods report a failed native call as a false result plus the Win32 error code, and report an
 * exception only through a debug message.
 */
using System.Runtime.InteropServices;
using System;
using System.Diagnostics;

namespace Box.GlobalLibrary
{
  public class WinINETProxyInfo
  {
      /// <summary>
      /// These structs are passed by reference to winhttp.dll, so field order, sizes and Unicode
      /// string marshaling must match the native layout; reordering or removing any field, even a
      /// private reserved one, breaks the call.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
      private struct WINHTTP_CURRENT_USER_IE_PROXY_CONFIG
      {
          [MarshalAs(UnmanagedType.Bool)]
          public bool AutoDetect;
          [MarshalAs(UnmanagedType.LPWStr)]
          public string AutoConfigUrl;
          [MarshalAs(UnmanagedType.LPWStr)]
          public string Proxy;
          [MarshalAs(UnmanagedType.LPWStr)]
          public string ProxyBypass;
      }

      [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
      private struct WINHTTP_AUTOPROXY_OPTIONS
      {
          [MarshalAs(UnmanagedType.U4)]
          public Int32 dwFlags;
          [MarshalAs(UnmanagedType.U4)]
          public Int32 dwAutoDetectFlags;
          [MarshalAs(UnmanagedType.LPWStr)]
          public string lpszAutoConfigUrl;
          /// <summary>
          /// The reserved native fields exist only to keep the layout and stay zero.
          /// </summary>
          private IntPtr lpvReserved;
          [MarshalAs(UnmanagedType.U4)]
          private Int32 dwReserved;
          /// <summary>
          /// A bool field marshals by default as a 4-byte Win32 BOOL, which is the size the native
          /// struct expects.
          /// </summary>
          public bool fAutoLoginIfChallenged;
      }

      [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
      private struct WINHTTP_PROXY_INFO
      {
          [MarshalAs(UnmanagedType.U4)]
          private Int32 dwAccessType;
          public string lpszProxy;
          private string lpszProxyBypass;
      }

      /// <summary>
      /// SetLastError = true lets Marshal.GetLastWin32Error return the code set by the native call,
      /// which is read right after each failure.
      /// </summary>
      [DllImport("winhttp.dll", CharSet = CharSet.Unicode, SetLastError = true)]
      private static extern bool WinHttpGetIEProxyConfigForCurrentUser(ref WINHTTP_CURRENT_USER_IE_PROXY_CONFIG pProxyConfig);

      [DllImport("winhttp.dll", CharSet = CharSet.Unicode, SetLastError = true)]
      private static extern bool WinHttpGetProxyForUrl(
         IntPtr http,
         [MarshalAs(UnmanagedType.LPWStr)]string url,
         ref WINHTTP_AUTOPROXY_OPTIONS options,
         ref WINHTTP_PROXY_INFO info);
      [DllImport("winhttp.dll", CharSet = CharSet.Unicode, SetLastError = true)]
      private static extern IntPtr WinHttpOpen(
        [MarshalAs(UnmanagedType.LPWStr)]string lpszAgent,
        [MarshalAs(UnmanagedType.U4)]Int32 dwAccessType,
        IntPtr lpszProxy,
        IntPtr lpszProxyBypass,
        [MarshalAs(UnmanagedType.U4)]Int32 dwFlags);
      [DllImport("winhttp.dll", CharSet = CharSet.Unicode, SetLastError = true)]
      private static extern bool WinHttpCloseHandle(
        IntPtr hInternet
          );

      private static readonly IntPtr WINHTTP_NO_PROXY_NAME = IntPtr.Zero;
      private static readonly IntPtr WINHTTP_NO_PROXY_BYPASS = IntPtr.Zero;
      /// <summary>
      /// These flag values are OR'd into the auto-proxy options: AUTO_DETECT and CONFIG_URL choose
      /// the method, and DHCP and DNS_A choose where detection looks.
      /// </summary>
      private const int WINHTTP_AUTOPROXY_AUTO_DETECT = 0x00000001;
      private const int WINHTTP_AUTO_DETECT_TYPE_DHCP = 0x00000001;
      private const int WINHTTP_AUTO_DETECT_TYPE_DNS_A = 0x00000002;
      private const int WINHTTP_AUTOPROXY_CONFIG_URL = 0x00000002;
      private const int WINHTTP_ACCESS_TYPE_DEFAULT_PROXY = 0;
      private const int WINHTTP_ACCESS_TYPE_NO_PROXY = 1;
      private const int WINHTTP_ACCESS_TYPE_NAMED_PROXY = 3;

      /// <summary>
      /// Get ProxyConfig from INTERNET_OPTION_PROXY setting.
      /// The INTERNET_OPTION_PROXY setting is originally stored in the registry.
      /// User can config it in IE's option/connection/lan setting.
      /// </summary>
      public static bool GetProxyConfig(out bool autoDetect, out string autoConfigUrl, out string proxy, out string proxyBypass, out int errorCode)
      {
          bool result = false;

          autoDetect = false;
          autoConfigUrl = String.Empty;
          proxy = String.Empty;
          proxyBypass = String.Empty;
          errorCode = 0;

          try
          {
              WINHTTP_CURRENT_USER_IE_PROXY_CONFIG proxyConfig = new WINHTTP_CURRENT_USER_IE_PROXY_CONFIG();
              // Settings the native call leaves unset come back as null and replace the
              // String.Empty defaults, so any string output can be null on success.
              if (WinHttpGetIEProxyConfigForCurrentUser(ref proxyConfig))
              {
                  autoDetect = proxyConfig.AutoDetect;
                  autoConfigUrl = proxyConfig.AutoConfigUrl;
                  proxy = proxyConfig.Proxy;
                  proxyBypass = proxyConfig.ProxyBypass;
                  result = true;
              }
              else
              {
                  errorCode = Marshal.GetLastWin32Error();
              }
          }
          catch (Exception ex)
          {
              // Debug.WriteLine is compiled only into debug builds, so in release an exception
              // here leaves only a false result with errorCode 0.
              Debug.WriteLine("GetProxyConfig(): Exception: " + ex.Message);
          }

          return result;

      }

      /// <summary>
      /// Get Proxy for the given URL.
      /// </summary>
      public static bool GetDynamicProxy(bool autoDetect, string autoConfigUrl, string url, out string proxy, out int errorCode)
      {
          bool result = false;

          proxy = String.Empty;
          errorCode = 0;

          // Opens a WinHTTP session with the default-proxy access type; the finally block closes
          // the handle whatever the outcome.
          IntPtr session = WinHttpOpen("Box Desktop", WINHTTP_ACCESS_TYPE_DEFAULT_PROXY, WINHTTP_NO_PROXY_NAME, WINHTTP_NO_PROXY_BYPASS, 0);
          try
          {
              WINHTTP_AUTOPROXY_OPTIONS autoProxyOption = new WINHTTP_AUTOPROXY_OPTIONS();
              autoProxyOption.dwFlags = 0;
              autoProxyOption.dwAutoDetectFlags = 0;
              // Lets WinHTTP send the user's logon credentials if the request for the auto-config
              // file is challenged.
              autoProxyOption.fAutoLoginIfChallenged = true;

              // Both methods can be requested together: autoDetect sets flag 0x1 with detect flags
              // DHCP|DNS_A = 0x3, and a non-empty autoConfigUrl adds 0x2, giving dwFlags 0x3.
              if (autoDetect)
              {
                  autoProxyOption.dwFlags |= WINHTTP_AUTOPROXY_AUTO_DETECT;
                  autoProxyOption.dwAutoDetectFlags = WINHTTP_AUTO_DETECT_TYPE_DHCP | WINHTTP_AUTO_DETECT_TYPE_DNS_A;
              }

              if (!String.IsNullOrEmpty(autoConfigUrl))
              {
                  autoProxyOption.lpszAutoConfigUrl = autoConfigUrl;
                  autoProxyOption.dwFlags |= WINHTTP_AUTOPROXY_CONFIG_URL;
              }

              WINHTTP_PROXY_INFO proxyInfo = new WINHTTP_PROXY_INFO();
              result = WinHttpGetProxyForUrl(session, url, ref autoProxyOption, ref proxyInfo);

              if (result)
              {
                  // The proxy string is returned as WinHTTP gives it, without parsing.
                  proxy = proxyInfo.lpszProxy;
              }
              else
              {
                  errorCode = Marshal.GetLastWin32Error();
                  Debug.WriteLine("WinHTTPGetProxyForURL gets error: " + errorCode);
              }

          }
          catch (Exception ex)
          {
              result = false;
              Debug.WriteLine("GetDynamicProxy(): Exception: " + ex.Message);
          }
          finally
          {
              WinHttpCloseHandle(session);
          }

          return result;
      }

  }
}
