using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// Escalation data an authorization run collects (Authorization.m_lstAuthEsclationData) and
    /// the master API hands back; nothing reads a member of it.
    /// </summary>
    [Serializable, DataContract]
    public class AuthEsclationData
    {
    }
}
