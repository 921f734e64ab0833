/*
 * Declares the P/Invoke bindings to the native discord-rpc library and the structs it takes, next
 * to an empty partial App class. MainWindow calls Discord_Initialize once at startup,
 * Discord_RunCallbacks on a timer, Discord_UpdatePresence when the game starts and
 * Discord_Shutdown when the window closes.
 */
using System;
using System.Windows;

namespace Launcher
{
    public static class DiscordRpc
    {
        /// <summary>
        /// The runtime loader resolves this name at the first call, so the DLL must be on the
        /// Windows search path, for example beside the executable. If it is absent, that first call
        /// throws DllNotFoundException.
        /// </summary>
        private const string DllName = "discord-rpc.dll";

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public struct Button
        {
            public string label;
            public string url;
        }

        /// <summary>
        /// Sequential layout with Ansi strings makes field order and types the native contract.
        /// Reordering or retyping a field shifts every later offset the library reads.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public struct RichPresence
        {
            public string state;
            public string details;
            /// <summary>
            /// Seconds since the Unix epoch. UpdatePresence fills only the start, so the end stays
            /// 0.
            /// </summary>
            public long startTimestamp;
            public long endTimestamp;
            public string largeImageKey;
            public string largeImageText;
            public string smallImageKey;
            public string smallImageText;
            public string partyId;
            public int partySize;
            public int partyMax;
            public string matchSecret;
            public string joinSecret;
            public string spectateSecret;
            public int instance;
            /// <summary>
            /// Marshaled inline as a fixed block of two Button structs, not as a pointer.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 2)]
            public Button[] buttons;
        }

        /// <summary>
        /// IntPtr.Zero for handlers means no callback table is passed.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(DllName, EntryPoint = "Discord_Initialize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void Discord_Initialize(
            string applicationId,
            IntPtr handlers,
            bool autoRegister,
            string optionalSteamId);

        [System.Runtime.InteropServices.DllImport(DllName, EntryPoint = "Discord_UpdatePresence", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void Discord_UpdatePresence(ref RichPresence presence);

        [System.Runtime.InteropServices.DllImport(DllName, EntryPoint = "Discord_Shutdown", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void Discord_Shutdown();

        [System.Runtime.InteropServices.DllImport(DllName, EntryPoint = "Discord_RunCallbacks", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void Discord_RunCallbacks();
    }
    public partial class App : Application
    {
    }
}
