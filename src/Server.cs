/*
 * When the process is launched with a "-start" command-line argument, this starts a Netcode server
 * and subscribes two callbacks that log client connects and disconnects. It then logs a fixed port
 * number, the machine's local IPv4 address and a public address fetched over HTTP.
 */
using Unity.Netcode;
using UnityEngine;
using System;
using Unity.VisualScripting.Antlr3.Runtime.Misc;

public class Server : NetworkBehaviour
{
    [SerializeField] private string m_PublicAddressUrl = "https://api.ipify.org";

    void Start()
    {
        foreach (string arg in Environment.GetCommandLineArgs())
        {
            if (arg == "-start")
            {
                Debug.Log($"================QUANTUM THRUSTERBALL - STARTING SERVER===================");

                NetworkManager.Singleton.StartServer();
                NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnected;
                NetworkManager.Singleton.OnClientDisconnectCallback += OnClientDisconnected;

                //Obtention de l'adresse IP
                string Ip4Address = new System.Net.WebClient().DownloadString(m_PublicAddressUrl);

                Debug.Log("Port : 7777");
                // GetLocalIPAddress throws when the host has no IPv4 address, and that exception
                // ends Start before the public address is logged.
                Debug.Log($"IPv4 : {GetLocalIPAddress()}");
                Debug.Log($"IPv4 : {Ip4Address}");
            }
        }
    }

    public void OnClientConnected(ulong id)
    {
        Debug.Log($"-------> {id} is connected to the server.");
    }

    public void OnClientDisconnected(ulong id)
    {
        Debug.Log($"-------> {id} has disconnected to the server.");
    }

    /// <summary>
    /// Resolves the machine's own host name through DNS and returns the first InterNetwork (IPv4)
    /// entry in the address list, skipping IPv6 entries.
    /// </summary>
    public static string GetLocalIPAddress()
    {
        var host = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
        foreach (var ip in host.AddressList)
        {
            if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            {
                return ip.ToString();
            }
        }
        throw new Exception("No network adapters with an IPv4 address in the system!");
    }
}
