/*
 * Hands out SessionId values, one for each call to Next.
 */
using CyroRex.BrariVo.Models;

namespace CyroRex.BrariVo.Services
{
    internal interface ISessionIdGenerator
    {
        SessionId Next();
    }
}
