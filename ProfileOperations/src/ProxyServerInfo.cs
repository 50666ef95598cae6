namespace ProfileOperations
{
    /// <summary>
    /// As a struct, assigning it copies every property, so changing a copy leaves the original
    /// unchanged, though both still point to the same IWebProxy object.
    /// </summary>
    public struct ProxyServerInfo
    {

        
        public string ProxyUserName
        {
            set;
            get;
        }
        public string ProxyPassword
        {
            set;
            get;
        }
        public string ProxyIPAddress
        {
            set;
            get;
        }


        public System.Net.IWebProxy SystemWebProxy
        {
            set;
            get;
        }

        /// <summary>
        /// Starts as false, and nothing in this struct sets it or checks it against the credentials
        /// above.
        /// </summary>
        public bool ProxyAuthValid
        {
            set;
            get;
        }
    }
}
