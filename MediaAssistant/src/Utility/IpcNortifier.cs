/*
 * Passes command-line arguments between instances over .NET Remoting IPC. A process calling
 * CreateServer registers an IPC server channel under a fixed port name and publishes one Handler
 * object. Another process calls Send, which gets a proxy to that object and passes it the
 * arguments. The server then raises ArgsReceived in its own process with those arguments.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace MediaAssistant.Utility
{
    static class IpcNortifier
    {
        public delegate void IpcNortificationHandler(object sender, CommandLineEventArgs e);

        static readonly string ApplicationId = "F67D430E-EB5B-4D57-AAF0-0DB36690C4F8";
        static readonly string HandlerName = "NortifyArgsHandler";
        public static event IpcNortificationHandler ArgsReceived;

        public static void CreateServer()
        {
            try
            {
                // Returns early when any channel is already registered in this process, so a
                // second call publishes nothing.
                if (ChannelServices.RegisteredChannels.Length > 0)
                    return;

                // The second argument turns on channel security.
                ChannelServices.RegisterChannel(new IpcServerChannel(ApplicationId), true);
                // The single Handler instance serves every call made to this object name.
                RemotingServices.Marshal(new Handler(), HandlerName, typeof(Handler));
            }
            catch (Exception)
            {

            }
        }

        public static void Send(string[] value)
        {
            try
            {
                ChannelServices.RegisterChannel(new IpcClientChannel(), true);
                // The URL joins the same port name and object name that CreateServer registered.
                // Activator.GetObject only builds a proxy, so an absent server shows up when
                // Handle is called.
                var handler = (Handler)Activator.GetObject(typeof(Handler), $"ipc://{ApplicationId}/{HandlerName}");
                handler.Handle(value);
            }
            catch (Exception)
            {

            }
        }

        class Handler : MarshalByRefObject
        {
            /// <summary>
            /// Raised with a null sender; subscribers get only the argument array.
            /// </summary>
            public void Handle(string[] args) => ArgsReceived?.Invoke(null, new CommandLineEventArgs(args));

            // Remoting に登録したクラスがリモートに晒されている間は定期的に更新されないと寿命が切れるため
            // 寿命が知らない間に切れることがないように永続化
            public override object InitializeLifetimeService()
                => null;
        }

    }

    /// <summary>
    /// Carries the received argument array; Params is set only by the constructor.
    /// </summary>
    public class CommandLineEventArgs : EventArgs
    {
        public string[] Params { get; private set; }

        public CommandLineEventArgs(string[] args)
        {
            this.Params = args;
        }
    }
}
