using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceProcess;
using Jam.ExtensionMethods;
using Jam.IO;
using Jam.ServiceProcess;
using Jam.ClamAV.Properties;
using Jam.ClamAV.Results;
using Jam.ClamAV.Settings;

namespace Jam.ClamAV
{
    /// <summary>
    /// Allows to send commands to a ClamAV-Daemon
    /// </summary>
    public class ClamAVProtocol
    {
        #region ClamAVCommands

        /// <summary>
        /// Commands supported by the ClamAV-server
        /// </summary>
        public enum ClamAVCommands
        {
            Ping,

            Version,

            Scan,

            Instream,

            Stats
        }

        /// <summary>
        /// Delimiter types available for a ClamAV-Command
        /// </summary>
        public enum ClamAVCommandDelimiter
        {
            Null,

            NewLine,
        }

        #endregion

        /// <summary>
        /// The command to check if the ClamAV server is responding.
        /// </summary>
        private const string cPingCommand = "PING";

        /// <summary>
        /// The command to get the version of the ClamAV server.
        /// </summary>
        private const string cVersionCommand = "VERSION";

        /// <summary>
        /// The command to scan a file with the ClamAV server.
        /// </summary>
        private const string cScanCommand = "SCAN ";
        
        /// <summary>
        /// The command for an instream scan.
        /// </summary>
        private const string cInstreamCommand = "INSTREAM";
        
        /// <summary>
        /// The command to get statistics about the ClamAV servers state.
        /// </summary>
        private const string cStatsCommand = "STATS";
        
        /// <summary>
        /// The symbol for the null character. Used as a delimiter for scan commands, for example.
        /// </summary>
        private const char cNullCharacter = '\0';
        
        /// <summary>
        /// The symbol for the new line character. Used as a delimiter for scan commands, for example.
        /// </summary>
        private const char cNewLineCharacter = '\n';
        
        /// <summary>
        /// The symbol prefixed to a command, when the <see cref="cNullCharacter"/> is used a delimiter.
        /// </summary>
        private const char cPrefixNullEnd = 'z';
        
        /// <summary>
        /// The symbol prefixed to a command, when the <see cref="cNewLineCharacter"/> is used a delimiter.
        /// </summary>
        private const char cPrefixNewLineEnd = 'n';
        
        /// <summary>
        /// The server address to connect to.
        /// </summary>
        private readonly string m_ServerAddress;
        
        /// <summary>
        /// The port to connect to.
        /// </summary>
        private readonly int m_ServerPort;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pServerAddress">
        /// The server adress to connect to
        /// </param>
        /// <param name="pServerPort">
        /// The port to connect to
        /// </param>
        public ClamAVProtocol(string pServerAddress, int pServerPort)
        {
            m_ServerAddress = pServerAddress;
            m_ServerPort = pServerPort;
        }

        /// <summary>
        /// Executes a command on the ClamAV server.
        /// </summary>
        /// <param name="pCommand">
        /// Command to execute
        /// </param>
        /// <param name="pFilePath">
        /// FilePath-parameter, if the command requires one, or it can contain one.
        /// </param>
        /// <param name="pStream">
        /// Datastream to send to the ClamAV server
        /// </param>
        /// <returns>
        /// ClamAVCommandResult containing the response of the server or an error description, if the command couldn't be executed.
        /// </returns>
        public ClamAVCommandResult ExecuteCommand(ClamAVCommands pCommand, string pFilePath = null, Stream pStream = null)
        {
            string I_ResultMessage = string.Empty;

            // The installed check comes first so that a missing service gets its own message
            // instead of a connect failure.
            if (!IsServiceInstalled())
                return new ClamAVCommandResult(Resources.ClamAVProtocol_ExecuteCommand_The_ClamAV_service_is_not_installed__please_install_the_service_before_trying_to_use_it_);

            if (!IsServiceRunning())
            {
                //if the user wishes to scan something, restarting or starting up may be required.
                if (pCommand == ClamAVCommands.Scan ||
                    pCommand == ClamAVCommands.Instream)
                {
                    // Only Scan and Instream try to start a stopped service. Ping, Version and
                    // Stats report it as unreachable, so status queries never start the daemon as
                    // a side effect.
                    if (StartOrStopService(true).IsNotNullOrEmpty())
                        return new ClamAVCommandResult(Resources.ClamAVProtocol_ExecuteCommand_Couldn_t_connect_to_the_ClamAV_service);
                }
                else
                    return new ClamAVCommandResult(Resources.ClamAVProtocol_ExecuteCommand_Couldn_t_connect_to_the_ClamAV_service);
            }

            using (TcpClient I_ClamD_Client = new TcpClient())
            {
                try
                {
                    I_ClamD_Client.Connect(m_ServerAddress, m_ServerPort);
                }
                catch (ArgumentOutOfRangeException)
                {
                    return new ClamAVCommandResult(Resources.ClamAVProtocol_ExecuteCommand_Settings_to_connect_to_the_ClamAV_service_are_invalid);
                }
                catch (SocketException)
                {
                    return new ClamAVCommandResult(Resources.ClamAVProtocol_ExecuteCommand_Couldn_t_connect_to_the_ClamAV_service);
                }
                
                try
                {
                    using (NetworkStream I_ClamD_NetStream = I_ClamD_Client.GetStream())
                    {
                        // Commands are always sent with the null delimiter, which gives the 'z'
                        // prefix and a trailing '\0', for example "zPING\0". A scan path is sent as
                        // UTF-8, so non-ASCII characters reach the daemon unchanged.
                        byte[] I_CommandValues = System.Text.Encoding.UTF8.GetBytes(CommandToString(pCommand, ClamAVCommandDelimiter.Null, pFilePath));

                        //send the command to the server.
                        I_ClamD_NetStream.Write(I_CommandValues, 0, I_CommandValues.Length);

                        //check if a stream is provided
                        if (pCommand == ClamAVCommands.Instream && pStream != null)
                        {
                            //stop streaming if the size of the data is exceeds 25MB
                            if (pStream.Length > ClamAVDSettings.cMaxStreamSize)
                                return new ClamAVCommandResult(string.Format(CultureInfo.CurrentCulture, Resources.ClamAVProtocol_ExecuteCommand_Stream_is_to_large_for_the_ClamAV_service, 25550));
                            
                            //write the data stream to the ClamAV server                           
                            TransferStream(pStream, I_ClamD_NetStream);
                        }

                        // ReadToEnd blocks until the server closes the connection, so the reply is
                        // taken to be complete only when the socket is closed.
                        using (var I_ClamD_Response = new StreamReader(I_ClamD_NetStream))
                        {
                            //if the response is not null, load the response
                            I_ResultMessage = I_ClamD_Response.ReadToEnd();
                        }
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    return new ClamAVCommandResult(Resources.ClamAVProtocol_ExecuteCommand_Error_occured_while_sending_the_command_to_the_ClamAV_service);
                }
                catch (InvalidOperationException)
                {
                    return new ClamAVCommandResult(Resources.ClamAVProtocol_ExecuteCommand_Internal_error_happened_while_connecting_to_the_ClamAV_service);
                }
                catch (IOException)
                {
                    return new ClamAVCommandResult(Resources.ClamAVProtocol_ExecuteCommand_Internal_error_happened_while_connecting_to_the_ClamAV_service);
                }
                finally
                {
                    //free up the resources hold by the client
                    if (I_ClamD_Client.Connected)
                        I_ClamD_Client.Close();
                }

                //everything was fine, return the results of the command.
                return new ClamAVCommandResult(I_ResultMessage, pCommand);
            }
        }

        /// <summary>
        /// Streams the content of pSourceStream to pClamDStream in chunks of at most cDataStreamChunkSize bytes.
        /// </summary>
        /// <param name="pSourceStream">
        /// Stream to transfer to the ClamD server
        /// </param>
        /// <param name="pClamDStream">The NetworkStream to the ClamD server</param>
        private static void TransferStream(Stream pSourceStream, Stream pClamDStream)
        {            
            // The first Read asks for a full chunk. Later reads reuse the previous byte count as
            // the request size, so a short read makes all further chunks that size or smaller.
            int I_BytesRead = ClamAVDSettings.cDataStreamChunkSize;
            
            byte[] I_Buffer = new byte[I_BytesRead];
            
            //read data in chunks till all data is read
            while ((I_BytesRead = pSourceStream.Read(I_Buffer, 0, I_BytesRead)) > 0)
            {   
                //write the chunk's size
                pClamDStream.Write(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(I_BytesRead)), 0,
                                       BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(I_BytesRead)).Length);

                //write the chunk to the clamD server
                pClamDStream.Write(I_Buffer, 0, I_BytesRead);                
            }
            
            //write the EOS marker
            pClamDStream.Write(BitConverter.GetBytes(0), 0,
                                BitConverter.GetBytes(0).Length);
        }

        /// <summary>
        /// Converts the command to the correct representation, depending on the pCommandDelimiter.
        /// </summary>
        /// <param name="pCommand">
        /// The command to create a string representation for.
        /// </param>
        /// <param name="pCommandDelimiter">
        /// The delimiter to put before the command. cNullCharacter or cNewLineCharacter.
        /// </param>
        /// <param name="pPathParameter">
        /// Path parameter, if the <paramref name="pCommand"/> is a scanning type command.
        /// </param>
        /// <returns>
        /// String containing the representation of the command.
        /// </returns>
        private static string CommandToString(ClamAVCommands pCommand, ClamAVCommandDelimiter pCommandDelimiter, string pPathParameter = null)
        {
            // This starting value is overwritten by the delimiter switch for both enum values.
            char I_ClamAVCommandPre = cPrefixNullEnd;
            char I_ClamAVCommandPost = cNullCharacter;
            string I_ClamAVCommand = string.Empty;

            switch (pCommandDelimiter)
            {
                case ClamAVCommandDelimiter.Null: //set the prefix and suffix accordingly
                    I_ClamAVCommandPre = cPrefixNullEnd;
                    I_ClamAVCommandPost = cNullCharacter;
                    break;
                case ClamAVCommandDelimiter.NewLine:
                    I_ClamAVCommandPre = cPrefixNewLineEnd;
                    I_ClamAVCommandPost = cNewLineCharacter;
                    break;
            }

            // An enum value not listed below leaves the result empty, and an empty command string
            // is then sent.
            switch (pCommand)
            {
                case ClamAVCommands.Ping:
                    I_ClamAVCommand = I_ClamAVCommandPre + cPingCommand + I_ClamAVCommandPost;
                    break;

                case ClamAVCommands.Version:
                    I_ClamAVCommand = I_ClamAVCommandPre + cVersionCommand + I_ClamAVCommandPost;
                    break;

                case ClamAVCommands.Scan: //check for null parameter
                    if (pPathParameter != null)
                        I_ClamAVCommand = I_ClamAVCommandPre + cScanCommand + pPathParameter + I_ClamAVCommandPost;
                    else
                        I_ClamAVCommand = I_ClamAVCommandPre + cScanCommand + I_ClamAVCommandPost;
                    break;

                case ClamAVCommands.Instream:
                    //no specific handling needed
                    I_ClamAVCommand = I_ClamAVCommandPre + cInstreamCommand + I_ClamAVCommandPost;
                    break;

                case ClamAVCommands.Stats:
                    I_ClamAVCommand = I_ClamAVCommandPre + cStatsCommand + I_ClamAVCommandPost;
                    break;
            }

            return I_ClamAVCommand;
        }

        /// <summary>
        /// Starts or stops the ClamAV service.
        /// </summary>
        /// <param name="pStart">
        /// true: starts the service <br/> false: stops it
        /// </param>
        /// <returns>
        /// String containing an error message on error, otherwise the return value of the method is empty.
        /// </returns>
        public static string StartOrStopService(bool pStart)
        {
            //create a servicecontroller to manage the ClamAV service
            try
            {
                // ServiceController is disposed after use. A missing service or no permission
                // shows up as InvalidOperationException and is returned as text.
                using (var I_ClamAVServiceController = new ServiceController(ClamAVDSettings.cClamAVServiceName))
                {
                    TimeSpan I_Timeout = TimeSpan.FromMilliseconds(ClamAVDSettings.cServiceStartTimeoutMs);

                    //check if the service should be started or stoppen
                    if (pStart)
                    {
                        // Start is called only from Stopped; calling it in other states throws. A
                        // pending start is only awaited, and any other state returns an empty
                        // result without waiting.
                        if (I_ClamAVServiceController.Status == ServiceControllerStatus.Stopped)
                        {
                            I_ClamAVServiceController.Start();
                            // When the timeout expires, WaitForStatus throws
                            // System.ServiceProcess.TimeoutException, whose message becomes the
                            // returned error.
                            I_ClamAVServiceController.WaitForStatus(ServiceControllerStatus.Running, I_Timeout);                            
                        }
                        else if (I_ClamAVServiceController.Status == ServiceControllerStatus.StartPending)
                        {
                            I_ClamAVServiceController.WaitForStatus(ServiceControllerStatus.Running, I_Timeout);                            
                        }   
                    }
                    else
                    {
                        // Stop is requested but not awaited, so the service may still be stopping
                        // when this method returns.
                        if (I_ClamAVServiceController.Status == ServiceControllerStatus.Running)
                            I_ClamAVServiceController.Stop();                    
                    }                    
                }
            }
            catch (System.ServiceProcess.TimeoutException err)
            {
                return err.Message;
            }
            catch (InvalidOperationException err)
            {
                return err.Message;
            }

            // The only success value is the empty string; callers test for non-empty to detect
            // failure.
            return string.Empty;
        }

        public static bool IsServiceRunning()
        {
            return Service.GetServiceStatus(ClamAVDSettings.cClamAVServiceName) == ServiceControllerStatus.Running;
        }

        public static bool IsServiceInstalled()
        {
            return Service.IsServiceInstalled(ClamAVDSettings.cClamAVServiceName);
        }
    }
}
