using System;

namespace Zensator
{
    /// <summary>
    /// Base of the data kept for the server.
    /// </summary>
    [Serializable]
    public class JNetData
    {
    }
}
