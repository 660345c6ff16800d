/*
 * Describes a workspace by name, description, directory and its sessions. Create gives id 0 and a
 * new GUID string as the directory, so names need not be unique. sessionById finds a session by
 * its id.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UsabilityStudio.Data_Classes
{
    public class Workspace
    {
        public int id { set; get; }
        public string name { set; get; }
        public string description { set; get; }
        public string directory { set; get; }
        public List<Session> Sessions { set; get; } = new List<Session>();


        public Workspace()
        {
            // Text fields start as empty strings rather than null.
            name = "";
            description = "";
            directory = "";
        }
        static string _L(string text)
        {
            return text;
        }
        public static Workspace Create(string name , string description = "")
        {
            return new Workspace()
            {
                id = 0,
                name = name,
                description = description,
                directory = System.Guid.NewGuid().ToString(),
            };
        }
        public Session sessionById(int sessionId)
        {
            // Returns null when no session has that id; if ids repeat, the first one in list order
            // is returned.
            return Sessions.FirstOrDefault(x => x.id == sessionId);
        }
    }
}
