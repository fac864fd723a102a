// Stand-in for the host's job integration (Dorrinex.DravaZo.ModelJobIntegration): the job that a
// link names and the ELSTER job data that the job pages read and write as XML.
using System;

namespace Dorrinex.DravaZo.ModelJobIntegration
{
    public class BasicJobInformation
    {
        private BasicJobInformation(string link) { Link = link; }

        /// <summary>The link that the job was created from.</summary>
        public string Link { get; }

        public static BasicJobInformation CreateFromLink(string uri) => new BasicJobInformation(uri);
    }
}

namespace Dorrinex.DravaZo.ModelJobIntegration.ModelJobElster
{
    [Serializable]
    public class ModelJobElsterData
    {
        /// <summary>The case type of the ELSTER transfer.</summary>
        public int Fallart { get; set; }
    }
}
