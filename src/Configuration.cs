using System.Collections.Generic;

namespace SMEVService
{
    /// <summary>
    /// Servers the engine works with, bound from the section "Configuration".
    /// </summary>
    public class Configuration
    {
        public List<Server> NameServer { get; set; }
        public List<Server> MessageServer { get; set; }
        public List<Server> SMEVms { get; set; }
        public Server WebServer { get; set; }
    }

    public class Server
    {
        public string Address { get; set; }
    }
}
