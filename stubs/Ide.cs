// Stand-in for the IDE, whose automation API comes from NuGet but which does not run here: it answers
// only the members that the add-in calls on DTE2, Window and IVsSolution, through one RealProxy class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell.Interop;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Stubs
{
    public class Ide
    {
        public readonly DTE2 Dte;
        /// <summary>
        /// The version is fixed here, while the real DTE reports the version of the IDE that is
        /// running.
        /// </summary>
        public string Version = "10.0";
        public string ActiveFile;

        /// <summary>
        /// Raised with a newly opened file's window, its path and whether it opens as a preview tab.
        /// </summary>
        public event Action<Window, string, bool> Opened;
        public event Action<Window> Activated;
        public event Action<Window> Closed;

        private readonly Dictionary<string, Window> windows = new Dictionary<string, Window>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<uint, IVsSolutionEvents> sinks = new Dictionary<uint, IVsSolutionEvents>();
        private readonly IVsSolution solution;
        private uint lastCookie;

        public Ide()
        {
            Dte = (DTE2)new Proxy(AnswerDte, typeof(DTE2), typeof(IServiceProvider)).GetTransparentProxy();
            solution = (IVsSolution)new Proxy(AnswerSolution, typeof(IVsSolution)).GetTransparentProxy();
        }

        public Window ActiveWindow => ActiveFile == null ? null : windows[ActiveFile];

        /// <summary>
        /// Opens the file's window and makes it active; an open file's window is only activated.
        /// </summary>
        public Window Open(string path, bool preview)
        {
            path = Path.GetFullPath(path);
            if (!windows.TryGetValue(path, out Window window))
            {
                window = (Window)new Proxy((name, args) => name == "Activate" ? Activate(path) : Unknown(name),
                    typeof(Window)).GetTransparentProxy();
                windows[path] = window;
                ActiveFile = path;
                Opened?.Invoke(window, path, preview);
                return window;
            }
            Activate(path);
            return window;
        }

        public bool IsOpen(string path)
        {
            return windows.ContainsKey(Path.GetFullPath(path));
        }

        public void Close(string path)
        {
            path = Path.GetFullPath(path);
            Window window = windows[path];
            windows.Remove(path);
            if (string.Equals(ActiveFile, path, StringComparison.OrdinalIgnoreCase))
            {
                ActiveFile = null;
            }
            Closed?.Invoke(window);
        }

        public void OpenSolution()
        {
            foreach (IVsSolutionEvents sink in sinks.Values)
            {
                sink.OnAfterOpenSolution(null, 0);
            }
        }

        public void CloseSolution()
        {
            foreach (IVsSolutionEvents sink in sinks.Values)
            {
                sink.OnAfterCloseSolution(null);
            }
        }

        private object Activate(string path)
        {
            ActiveFile = path;
            Activated?.Invoke(windows[path]);
            return null;
        }

        private object AnswerDte(string name, object[] args)
        {
            switch (name)
            {
                case "get_Version":
                    return Version;
                case "get_ActiveWindow":
                    return ActiveWindow;
                // ExecuteCommand accepts only File.OpenFile and takes its argument as one path
                // with surrounding quotes trimmed, opened as a normal tab; the real IDE runs any
                // of its named commands.
                case "ExecuteCommand":
                    if ((string)args[0] != "File.OpenFile")
                    {
                        return Unknown((string)args[0]);
                    }
                    Open(((string)args[1]).Trim('"'), false);
                    return null;
                // Only the solution service is found; for any other service the out pointer is set
                // to zero and a failure code is returned, where the real IDE answers many
                // services.
                case "QueryService":
                    bool found = (Guid)args[0] == typeof(SVsSolution).GUID;
                    args[2] = found ? Marshal.GetIUnknownForObject(solution) : IntPtr.Zero;
                    return found ? 0 : unchecked((int)0x80004002);
                default:
                    return Unknown(name);
            }
        }

        private object AnswerSolution(string name, object[] args)
        {
            switch (name)
            {
                case "AdviseSolutionEvents":
                    sinks[++lastCookie] = (IVsSolutionEvents)args[0];
                    args[1] = lastCookie;
                    return 0;
                case "UnadviseSolutionEvents":
                    sinks.Remove((uint)args[0]);
                    return 0;
                default:
                    return Unknown(name);
            }
        }

        /// <summary>
        /// Every member not answered above throws here, while the real DTE, Window and IVsSolution
        /// implement all of their members.
        /// </summary>
        private static object Unknown(string name)
        {
            throw new NotSupportedException(name + " is not part of the IDE's stand-in.");
        }

        /// <summary>
        /// Hands out one transparent proxy for the given interfaces and answers its calls by name;
        /// out parameters are set in the arguments.
        /// </summary>
        private class Proxy : RealProxy, IRemotingTypeInfo
        {
            private readonly Func<string, object[], object> answer;
            private readonly Type[] types;

            public Proxy(Func<string, object[], object> answer_, params Type[] types_) : base(types_[0])
            {
                answer = answer_;
                types = types_;
            }

            public string TypeName { get; set; }

            public bool CanCastTo(Type type, object o) => Array.Exists(types, type.IsAssignableFrom);

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                object[] args = call.Args;
                object ret = call.MethodName == "Equals" ? (object)ReferenceEquals(args[0], GetTransparentProxy())
                    : call.MethodName == "GetHashCode" ? GetHashCode()
                    : answer(call.MethodName, args);
                return new ReturnMessage(ret, args, args.Length, call.LogicalCallContext, call);
            }
        }
    }
}
