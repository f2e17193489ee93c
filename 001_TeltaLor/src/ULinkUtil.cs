using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Petits outils partagés par le lobby, le serveur de jeu et le client.
/// </summary>
public static class ULinkUtil
{
    /// <summary>
    /// Forme clé d'un login ou d'un nom de PNJ : sans espaces autour, en minuscules.
    /// </summary>
    public static string CleanString(string s)
    {
        return s.Trim().ToLower();
    }

    /// <summary>
    /// MD5 en hexadécimal minuscule.
    /// </summary>
    public static string Md5Sum(string s)
    {
        using (MD5 md5 = MD5.Create())
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(s)))
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }

    /// <summary>
    /// Adresse IPv4 de cette machine, 127.0.0.1 à défaut.
    /// </summary>
    public static string GetIP()
    {
        foreach (IPAddress ip in Dns.GetHostAddresses(Dns.GetHostName()))
        {
            if (ip.AddressFamily == AddressFamily.InterNetwork)
                return ip.ToString();
        }
        return "127.0.0.1";
    }

    /// <summary>
    /// Le niveau de légende d'un lieu, tel qu'il s'affiche.
    /// </summary>
    public static string MDLIntToString(int mdl)
    {
        return mdl.ToString();
    }

    public static void WriteStringListToStream(List<string> list, uLink.BitStream stream)
    {
        stream.WriteInt32(list.Count);
        for (int i = 0; i < list.Count; i++)
            stream.WriteString(list[i]);
    }

    /// <summary>
    /// Ajoute à list les chaînes écrites par WriteStringListToStream.
    /// </summary>
    public static void ReadStringListFromStream(List<string> list, uLink.BitStream stream)
    {
        int count = stream.ReadInt32();
        for (int i = 0; i < count; i++)
            list.Add(stream.ReadString());
    }
}
