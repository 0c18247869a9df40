/*
 * Finds the client's Accept-Language value for the current WCF call, first in the HTTP request
 * headers and, failing that, in a SOAP message header of the same name. It hands the value to
 * TranslationsUtils to get the preferred language list; if neither source has it, null is passed
 * on.
 */
using WELVALIA.ExternalComponentCommon;
using NLog;
using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace WELVALIA.Core
{
  public class ClientPreferredLanguages
  {
    public static string[] GetPreferredLanguagesFromWcf()
    {
      string acceptLanguageHeader = null;

      if (acceptLanguageHeader == null)
      {
        acceptLanguageHeader = TryGetFromHttpRequest();
      }

      if (acceptLanguageHeader == null)
      {
        acceptLanguageHeader = TryGetFromTcpRequest();
      }

      return TranslationsUtils.PreferredLanguagesFromAcceptLanguageHeader(acceptLanguageHeader);
    }

    private static string TryGetFromHttpRequest()
    {
      WebOperationContext context = WebOperationContext.Current;
      if (context != null)
      {
        WebHeaderCollection headers = null;
        try
        {
          // .IncomingRequest requires HTTP binding. It would throw exception on TCP binding.
          headers = context.IncomingRequest.Headers;
        }
        catch (InvalidOperationException) { }

        if (headers != null)
        {
          var values = headers["Accept-Language"];
          if (values != null)
          {
            return values;
          }
        }
      }
      return null;
    }

    private static string TryGetFromTcpRequest()
    {
      if (OperationContext.Current != null)
      {
        // FindHeader returns -1 when no header with this name and namespace is present, so only a
        // found index is read.
        int i = OperationContext.Current.IncomingMessageHeaders.FindHeader("Accept-Language", "http://tempuri.org");
        if (i > -1)
        {
          return OperationContext.Current.IncomingMessageHeaders.GetHeader<string>(i);
        }
      }
      return null;
    }
  }
}
