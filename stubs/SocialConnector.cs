/*
 * Stand-in for the SocialConnector plug-in: no share sheet is here, so a share prints its text,
 * its url and the picture's path and size.
 */
using System;
using System.IO;

namespace SocialConnector
{
    public static class SocialConnector
    {
        public static void Share(string text, string url, string textureUrl)
        {
            string size = File.Exists(textureUrl) ? new FileInfo(textureUrl).Length + " bytes" : "missing";
            Console.WriteLine("share: " + text + " | url: " + url + " | image: " + textureUrl + " (" + size + ")");
        }
    }
}
