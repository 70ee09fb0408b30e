/*
 * Sets up .NET Remoting over one named TCP channel per process, either as a server on the fixed
 * port or as a client on a free port. Static flags make StartServer and StartClient run once, and
 * let StartClient skip when the server channel exists. A server calls StartServer, then
 * RegisterSingletonType per exposed type; a client calls GetRemoteObject, which starts its own
 * channel and builds a proxy URL from host, port and type name.
 */
using System.Collections;
using System;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace TelbeRen.ValiFrame.Base
{
    public class VFRemoting
    {
        public const Int32 Port = 10312;

        private const string TcpChannelName = "RemoteInstrumentsTcpChannel";
        private static bool ServerStarted = false;
        private static bool ClientStarted = false;

        public static void StartServer()
        {
            if(ServerStarted)
            {
                return;
            }

            // Off sends full exception details to remote callers instead of a generic error.
            RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.Off;

            RegisterTcpChannel(Port);
            
            ServerStarted = true;
        }

        public static void RegisterSingletonType<T>() where T : MarshalByRefObject
        {
            // The type's short name is the object URI, so clients must build URLs with the same
            // name, as GetRemoteObject does.
            var serviceName = typeof(T).Name;
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(T), serviceName, WellKnownObjectMode.Singleton);
            
        }

        public static void StartClient()
        {
            // A server's channel serves its own clients too; a client alone listens on any free port,
            // so it can run beside a server on the same machine.
            if(ClientStarted || ServerStarted)
            {
                return;
            }            

            RegisterTcpChannel(0);

            ClientStarted = true;
        }

        public static T GetRemoteObject<T>(string serverAddress) where T : MarshalByRefObject
        {
            StartClient();

            var serviceName = typeof(T).Name;

            // Returns the existing entry or null, so the localhost redirect is registered at most
            // once per type.
            var entry = RemotingConfiguration.IsWellKnownClientType(typeof(T));

            // Not where this process serves T itself: the server's own "new T()" would then also
            // go to localhost, so its singleton would be a proxy calling itself.
            if(entry == null && !ServerStarted)
            {
                RemotingConfiguration.RegisterWellKnownClientType(typeof(T), $"tcp://localhost:{Port}/{serviceName}");
            }
            string url = $"tcp://{serverAddress}:{Port}/{serviceName}";
            return (T)Activator.GetObject(typeof(T), url);
        }

        /// <summary>
        /// Every channel uses the same name, and registering a second channel under a name already
        /// in use throws, which is why the flags guard each call; port 0 lets the system pick a
        /// free port.
        /// </summary>
        private static void RegisterTcpChannel(int port)
        {
            // Low limits which types incoming calls may deserialize.
            var serverProv = new BinaryServerFormatterSinkProvider()
            {
                TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low
            };

            var clientProv = new BinaryClientFormatterSinkProvider();

            var props = new Hashtable();
            props["name"] = TcpChannelName;
            props["port"] = port;
            props["machineName"] = Environment.MachineName;
            IChannel tcpChannel = new TcpChannel(props, clientProv, serverProv);
            ChannelServices.RegisterChannel(tcpChannel, tcpChannel is ISecurableChannel);
        }

        public static bool IsValidServerAddress(string address)
        {
            // An IP literal is accepted without any DNS lookup; anything else is valid only if it
            // resolves.
            if (IPAddress.TryParse(address, out _))
            {
                return true;
            }

            IPHostEntry hostEntry = null;
            try
            {
                // Any exception from the lookup leaves hostEntry null, so the address counts as
                // invalid.
                hostEntry = Dns.GetHostEntry(address);
            }
            catch
            {

            }
            if (hostEntry != null)
            {
                return true;
            }

            return false;
        }

    }

}
