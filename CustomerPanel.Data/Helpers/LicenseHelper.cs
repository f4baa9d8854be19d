/*
 * Holds a license seat for this process on a license server and reports through Demo whether the
 * application runs in demo mode. Init logs in synchronously, then starts a background thread that
 * every minute either logs in again (no license held) or renews the held license. Each server call
 * sends a fresh GUID as a challenge, and the reply is accepted only if it equals an MD5 hex digest
 * computed locally from the session id, the challenge, the license and fixed text. Any failure
 * clears the license and turns demo mode on. All state is static and shared between the caller's
 * thread and the worker.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace CustomerPanel.Data.Helpers
{
    public static class LicenseHelper
    {
        /// <summary>
        /// Touching the nested class runs its static initialization: the release date, machine
        /// name, process id and app settings. If that throws, the catch reports demo mode. Before
        /// Init runs, the flag is false, so Demo reads false.
        /// </summary>
        public static bool Demo
        {
            get
            {
                try
                {
                    return ColsHelper._demo;
                }
                catch
                {
                    return true;
                }
            }
        }

        #region Public_Methods

        /// <summary>
        /// Delegates to the nested helper; afterwards Demo is always true.
        /// </summary>
        public static void ReleaseLicense()
        {
            ColsHelper.ReleaseLicense();
        }

        /// <summary>
        /// Must be called before Demo is meaningful. Each call starts another worker thread.
        /// </summary>
        public static void Init()
        {
            ColsHelper.Init();
        }

        #endregion Public_Methods

        private static class ColsHelper
        {
            private const int _numberOfLicenses = 1;
            /// <summary>
            /// Milliseconds the worker sleeps between checks, which is one minute.
            /// </summary>
            private const int _waitTime = 60000;
            /// <summary>
            /// Release date as a day count; it is sent on login and mixed into the login digest.
            /// </summary>
            private static int _date = DateTimeToClarion(AppSettings.ReleaseDate);
            /// <summary>
            /// Id returned by the server on login. Null means no license is held. This is the value
            /// that is renewed, released and hashed into every check.
            /// </summary>
            private static string _license;
            /// <summary>
            /// Starts false. It is written by both the caller's thread and the worker.
            /// </summary>
            internal static bool _demo = false;
            /// <summary>
            /// Session id unique to this process instance: machine name, process id and a new GUID,
            /// plus "::" and the LicenseServerNumber setting when that setting is non-empty. It
            /// stays fixed for the process lifetime and goes into every server call and digest.
            /// </summary>
            private static readonly string _applicationId = Environment.MachineName + " (PID: " + Process.GetCurrentProcess().Id + ") [" + Guid.NewGuid() + "]" + (System.Configuration.ConfigurationManager.AppSettings["LicenseServerNumber"] == null || System.Configuration.ConfigurationManager.AppSettings["LicenseServerNumber"].Length == 0 ? string.Empty : "::" + System.Configuration.ConfigurationManager.AppSettings["LicenseServerNumber"]);

            /// <summary>
            /// Counts whole days from 28 December 1800; for example, 1 January 1801 gives 4.
            /// </summary>
            private static int DateTimeToClarion(DateTime inputDate)
            {
                DateTime start = new DateTime(1800, 12, 28);
                return (inputDate - start).Days;
            }

            #region Public Methods

            internal static void Init()
            {
                // The thread is created first but started only after the synchronous login, so
                // Demo already reflects the first result when Init returns. IsBackground lets the
                // process exit while the loop is still running.
                Thread licenseThread = new Thread(ColsWorker) { IsBackground = true };
                RetriveLicense();
                licenseThread.Start();
            }

            #endregion Public Methods

            #region Private methods

            private static void ColsWorker()
            {
                while (true)
                {
                    // Sleeps before each check, so the first renewal comes one minute after Init.
                    Thread.Sleep(_waitTime);
                    try
                    {
                        // With no license held the worker logs in again; otherwise it renews the
                        // existing license.
                        if (_license == null)
                            RetriveLicense();
                        else
                            RenewLicense();
                    }
                    catch (Exception ex)
                    {
                        // Only exceptions that escape the inner handlers, such as ones raised
                        // while logging, land here. The loop continues and retries on the next
                        // tick.
                        _license = null;
                        _demo = true;
                        Logger.Log(ex, false);
                    }
                }
            }

            private static void RenewLicense()
            {
                try
                {
                    // A fresh GUID per call is the challenge from which the server's reply must be
                    // derived.
                    string code = Guid.NewGuid().ToString();
                    string cod2;
                    Cols.RenewLicense(_license, code, out cod2);
                    // A matching reply clears demo mode. A mismatch drops the license, so the
                    // worker logs in again on its next tick.
                    if (cod2 == ComputeRenewCode(code))
                        _demo = false;
                    else
                    {
                        _demo = true;
                        _license = null;
                    }
                }
                catch (Exception ex)
                {
                    // A failed renewal falls back to a fresh login immediately, then logs the
                    // error.
                    RetriveLicense();
                    Logger.Log(ex, false);
                }
            }

            internal static void RetriveLicense()
            {
                try
                {
                    // Tries each module name in order and stops at the first one that yields a
                    // verified license. If none does, the state left behind is no license with
                    // demo mode on.
                    foreach (var name in GetModuleName())
                    {
                        if (name == null)
                        {
                            _demo = true;
                            _license = null;
                        }
                        else
                        {
                            string code = Guid.NewGuid().ToString();
                            string code2;
                            // _license is assigned before the check because ComputeGetCode hashes
                            // the current _license into the expected reply.
                            _license = Cols.GetLicense(name, code, out code2);
                            // An empty id means the server returned no row or no license for this
                            // module.
                            if (_license.Length == 0)
                            {
                                _demo = true;
                                _license = null;
                            }
                            else if (code2 != ComputeGetCode(code, name))
                            {
                                _demo = true;
                                _license = null;
                            }
                            else
                            {
                                _demo = false;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _license = null;
                    _demo = true;
                    Logger.Log(ex, false);
                }
            }

            internal static void ReleaseLicense()
            {
                try
                {
                    // Logout is sent only when a license is held. Whatever happens, the method
                    // ends with no license and demo mode on.
                    if (_license != null)
                        Cols.ReleaseLicense();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, false);
                }
                _license = null;
                _demo = true;
            }

            private static string[] GetModuleName()
            {
                // Altum tries a single module name; any other type tries two names in order.
                return AppSettings.GetApplicationType == ApplicationType.Altum
                    ? new[]{"ALT B2B"}
                    : new[]{"XM B2B", "XM EB2B"};
            }

            private static string ComputeGetCode(string security_code, string name)
            {
                // Expected login reply: MD5 over the UTF-16 bytes of the session id, the
                // challenge, the day count, the license and the module name, joined with fixed
                // text.
                byte[] shash = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.Unicode.GetBytes(
                    _applicationId + "Bf" + 1 + "M?" + security_code + ".t" + _date + "5P" + _license + name + "UoYR"));
                string cod = string.Empty;
                // Formats each hash byte as two lowercase hex digits, high nibble first; for
                // example, 0x3A becomes "3a". The 16 MD5 bytes give 32 characters.
                for (int i = 0; i < shash.Length; i++)
                    cod += "0123456789abcdef"[shash[i] >> 4].ToString() + "0123456789abcdef"[shash[i] & 0x0F].ToString();
                return cod;
            }

            private static string ComputeRenewCode(string security_code)
            {
                // Renewal variant of the same scheme, without the day count or module name and
                // with different fixed text.
                byte[] shash = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.Unicode.GetBytes(
                    _applicationId + "BfM?" + security_code + ".t5P" + _license + "UoY%"));
                string cod = string.Empty;
                for (int i = 0; i < shash.Length; i++)
                    cod += "0123456789abcdef"[shash[i] >> 4].ToString() + "0123456789abcdef"[shash[i] & 0x0F].ToString();
                return cod;
            }

            #endregion Private methods

            #region Nested type: Cols

            /// <summary>
            /// Calls stored procedures in the license server's master database, opening one new
            /// connection per call.
            /// </summary>
            private static class Cols
            {
                private static readonly string _haspHost;
                private static readonly string _connStr;

                static Cols()
                {
                    // The server name from the LicenseServer app setting fills {0}. Pooling=false
                    // gives every call its own physical connection.
                    _connStr = "Data Source={0};Initial Catalog=master;User Id=CDNHASP;Password=PASSWORD_PLACEHOLDER;Packet Size=8000;Pooling=false;";
                    _haspHost = System.Configuration.ConfigurationManager.AppSettings["LicenseServer"];
                }

                private static string GetConnStr()
                {
                    return string.Format(_connStr, _haspHost);
                }

                #region Public Methods

                /// <summary>
                /// Runs the login procedure and reads column 1 as the reply code and column 2 as
                /// the license id. SequentialAccess requires columns to be read in ascending order,
                /// which 1 then 2 keeps. With no row, both values stay empty.
                /// </summary>
                internal static string GetLicense(string moduleName, string secCode, out string sec)
                {
                    string licenseId = string.Empty;
                    sec = string.Empty;
                    using (var con = new System.Data.SqlClient.SqlConnection(GetConnStr()))
                    {
                        con.Open();
                        using (var cmd = con.CreateCommand())
                        {
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.CommandText = "dbo.xp_HASPLoginWeb";
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ComponentId", moduleName));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@LicenceCount", _numberOfLicenses));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@LicenceDate", _date));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@SessionID", _applicationId));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@SecurityCode", secCode));
                            using (var dd = cmd.ExecuteReader(System.Data.CommandBehavior.SequentialAccess | System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SingleRow))
                            {
                                while (dd.Read())
                                {
                                    sec = dd[1].ToString();
                                    licenseId = dd[2].ToString();
                                }
                                dd.Close();
                            }
                        }
                        con.Close();
                    }
                    return licenseId;
                }

                /// <summary>
                /// Checks the held license and reads only column 1, the reply code. An empty reply
                /// never equals the 32-character digest, so the caller treats it as a failure.
                /// </summary>
                internal static void RenewLicense(string license, string secCode, out string sec)
                {
                    sec = string.Empty;
                    using (var con = new System.Data.SqlClient.SqlConnection(GetConnStr()))
                    {
                        con.Open();
                        using (var cmd = con.CreateCommand())
                        {
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.CommandText = "dbo.xp_HASPCheckWeb";
                            // Here @ComponentId carries the license id, whereas on login it
                            // carries the module name.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ComponentId", license));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@SessionID", _applicationId));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@SecurityCode", secCode));
                            using (var dd = cmd.ExecuteReader(System.Data.CommandBehavior.SequentialAccess | System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SingleRow))
                            {
                                while (dd.Read())
                                {
                                    sec = dd[1].ToString();
                                }
                                dd.Close();
                            }
                        }
                        con.Close();
                    }
                }

                internal static void ReleaseLicense()
                {
                    using (var con = new System.Data.SqlClient.SqlConnection(GetConnStr()))
                    {
                        con.Open();
                        using (var cmd = con.CreateCommand())
                        {
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            cmd.CommandText = "dbo.xp_HASPLogoutWeb";
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ComponentId", _license));
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@SessionID", _applicationId));
                            // The security code is the renewal digest over an empty challenge. It
                            // is computed from the current _license, which the caller clears only
                            // after this call returns.
                            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@SecurityCode", ComputeRenewCode(string.Empty)));
                            cmd.ExecuteNonQuery();
                        }
                        con.Close();
                    }
                }

                #endregion Public Methods
            }

            #endregion Nested type: Cols
        }
    }
}
