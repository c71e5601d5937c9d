// Stand-in for Kentor.AuthServices.ILoggerAdapter: where the SAML library writes its log.
using System;

namespace Kentor.AuthServices
{
    public interface ILoggerAdapter
    {
        void WriteInformation(string message);

        void WriteError(string message, Exception ex);

        void WriteVerbose(string message);
    }
}
