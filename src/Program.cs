/*
 * Reads traffic and error counters for one network interface, selected by UUID, from a NetApp
 * server and prints them as a PRTG sensor result on the console. Command-line options are
 * registered on the shared config instance and parsed first; if parsing fails, only an error
 * result is printed. Otherwise it connects, reads the system and API versions, fetches the
 * interface counters and turns six of them into result channels. Each exception type from that
 * sequence is logged and mapped to its own short error result, so each run prints exactly one
 * result.
 */
using System;
using System.Collections.Generic;

using Lordalix.Logging;
using Lordalix.Config;
using Lordalix.Xml;

using NetAppOntapAPI;
using NetAppUtils;

namespace Lordalix
{
    class LifSensor
    {
        static void Main(string[] args)
        {
            Prtg info;
            Config.Config cfg = Config.Config.Instance;

            cfg.Items.Add(new ConfigItem("Host", "host", "The host address of the server", true));
            cfg.Items.Add(new ConfigItem("User", "user", "The user to login", true));
            cfg.Items.Add(new ConfigItem("Password", "password", "The password for login", true));
            // Port is limited to 1–65535 and defaults to 443 when no value is given.
            cfg.Items.Add(new ConfigItemInteger("Port", "port", "The port of the server", 443) { Minimum = 1, Maximum = 65535 });
            cfg.Items.Add(new ConfigItemInteger("HTTPS", "https", "Use secure connection via HTTPS", 1));
            cfg.Items.Add(new ConfigItem("SensorID", "sensorid", "The ID of the sensor", true));
            cfg.Items.Add(new ConfigItemInteger("Timeout", "timeout", "Timeout limit", 60));
            cfg.Items.Add(new ConfigItem("UUID", "uuid", "Nic UUID", true));
            cfg.Items.Add(new ConfigItem("Debug", "debug", "Path to debug log", false));
            cfg.Items.Add(new ConfigItem("Cache", "cache", "Path to cache directory", false));

            string errorMessage;
            // When parsing fails, the parser's message becomes the sensor text and none of the
            // later values are read.
            if (!cfg.parseArguments(args, out errorMessage))
            {
                //Parse error
                info = new Prtg(errorMessage, true);
                Console.WriteLine(info);
            }
            else
            {
                string host = cfg["Host"] as string;
                string user = cfg["User"] as string;
                string password = cfg["Password"] as string;
                // The unboxing casts assume the integer options hold boxed ints; any other type
                // would throw here, before the try block begins.
                int port = (int)cfg["port"];
                string sensorID = cfg["sensorid"] as string;
                int timeout = (int)cfg["Timeout"];
                Logger logger = Utils.CreateLogger(cfg);
                // Convert.ToBoolean on an integer gives false only for 0, so the default of 1
                // means HTTPS, and a value such as 2 also means HTTPS.
                bool usehttps = Convert.ToBoolean(cfg["https"]);
                string uuid = cfg["UUID"] as string;

                try
                {
                    // Every server call below is inside this try block, so connection, login and
                    // protocol failures all reach one of the catch handlers.
                    NetAppServer server = new NetAppServer(host, port, user, password, usehttps, timeout, ref logger);
                    logger.Debug(String.Format("Server: {0}", server.Info()));
                    
                    //Check version
                    Dictionary<string, string> version = server.getVersion();
                    // The system version numbers are converted but only fetched here; a missing
                    // key makes the dictionary indexer throw KeyNotFoundException, which falls
                    // through to the general catch.
                    int generation = Utils.Convert<int>(version["generation"], "gen");
                    int major = Utils.Convert<int>(version["major"], "major");
                    int minor = Utils.Convert<int>(version["minor"], "minor");

                    //Check API version
                    Dictionary<string, string> ontapi = server.getAPIVersion();
                    int api_major = Utils.Convert<int>(ontapi["major-version"], "api_major");
                    int api_minor = Utils.Convert<int>(ontapi["minor-version"], "api_minor");
                    logger.Debug(String.Format("Ontapi: {0}.{1}", api_major, api_minor));

                    // Every counter read below is looked up by a fixed key in this dictionary; a
                    // missing key ends the run in the general "Error" result.
                    Dictionary<string, string> liflist = server.getLifCounter(uuid);

                    // The result object is created only after the counters have been fetched, so a
                    // failure before this point never prints a partial "OK" result.
                    info = new Prtg("OK");

                    ulong sent_packet = Utils.Convert<ulong>(liflist["sent_packet"], "sent_packet");
                    info.Results.Add(new Result("Packets sent", sent_packet) { Unit = UnitType.Count, Mode = ModeType.Absolute, DecimalMode = DecimalModeType.Auto });

                    ulong sent_errors = Utils.Convert<ulong>(liflist["sent_errors"], "sent_errors");
                    info.Results.Add(new Result("Errors sent", sent_errors) { Unit = UnitType.Count, Mode = ModeType.Absolute, DecimalMode = DecimalModeType.Auto });

                    ulong sent_data = Utils.Convert<ulong>(liflist["sent_data"], "sent_data");
                    // The byte counters use a bandwidth unit, while the packet and error counters
                    // use a plain count; all six channels report absolute values.
                    info.Results.Add(new Result("Data sent", sent_data) { Unit = UnitType.BytesBandwidth, Mode = ModeType.Absolute, DecimalMode = DecimalModeType.Auto });

                    ulong recv_packet = Utils.Convert<ulong>(liflist["recv_packet"], "recv_packet");
                    info.Results.Add(new Result("Packets recieved", recv_packet) { Unit = UnitType.Count, Mode = ModeType.Absolute, DecimalMode = DecimalModeType.Auto });

                    ulong recv_errors = Utils.Convert<ulong>(liflist["recv_errors"], "recv_errors");
                    info.Results.Add(new Result("Errors recieved", recv_errors) { Unit = UnitType.Count, Mode = ModeType.Absolute, DecimalMode = DecimalModeType.Auto });

                    ulong recv_data = Utils.Convert<ulong>(liflist["recv_data"], "recv_data");
                    info.Results.Add(new Result("Data recieved", recv_data) { Unit = UnitType.BytesBandwidth, Mode = ModeType.Absolute, DecimalMode = DecimalModeType.Auto });

                    // The message text replaces the bare "OK" with one that names the current port
                    // reported in the counters.
                    info.Text = "OK - Current port: " + liflist["current_port"];

                    Console.WriteLine(info.ToString());
                } 
                catch (TimeoutException e)
                {
                    info = new Prtg("Timeout: " + e.Message, true);
                    Console.WriteLine(info.ToString());
                }
                catch (NetApp.Manage.NaAuthException e)
                {
                    logger.Error(String.Format("Auth Error Exception: {0}", e.Message));
                    if (e.InnerException != null)
                        logger.Error(String.Format("Auth Error Exception Inner Exception: {0}", e.InnerException.Message));
                    info = new Prtg("Bad login/password ", true);
                    Console.WriteLine(info.ToString());
                }
                catch (NetApp.Manage.NaApiFailedException e)
                {
                    logger.Error(String.Format("API Failed Exception: {0}", e.Message));
                    if (e.InnerException != null)
                        logger.Error(String.Format("API Failed Exception Inner Exception: {0}", e.InnerException.Message));
                    info = new Prtg("API failed", true);
                    Console.WriteLine(info.ToString());
                }
                catch (NetApp.Manage.NaProtocolException e)
                {
                    logger.Error(String.Format("Protocol Error Exception: {0}", e.Message));
                    if (e.InnerException != null)
                        logger.Error(String.Format("Protocol Error Exception Inner Exception: {0}", e.InnerException.Message));
                    info = new Prtg("Protocol Error", true);
                    Console.WriteLine(info.ToString());
                }
                catch (Exception e) //Default catch
                {
                    logger.Error(String.Format("Error Exception: {0}", e.Message));
                    if (e.InnerException != null)
                        logger.Error(String.Format("Error Exception Inner Exception: {0}", e.InnerException.Message));
                    info = new Prtg("Error", true);
                    Console.WriteLine(info.ToString());
                }

                // Under a debugger the program waits for Enter, so the console stays open and the
                // printed result can be read.
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Console.ReadLine();
            }

        }
    }
}
