using System.Net.Sockets;
using Microsoft.Win32;

namespace DicLockServices
{
    /// <summary>
    /// Categories that select which events are written to the log.
    /// </summary>
    public enum LOGTYPE
    {
        STARTUP,            // Used for output during startup only
        CONNECT,            // Logs client connected
        DISCONNECT,         // Logs client disconnected
        RECEIVE,            // Logs received message from client
        SEND,               // Logs sent message to client
    };
}
