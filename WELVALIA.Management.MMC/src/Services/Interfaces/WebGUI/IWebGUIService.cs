/*
 * Plain interface for the web console: pages come back as streams by path, console strings as a
 * string-to-string dictionary.
 */
using System.Collections.Generic;
using System.IO;

using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Interfaces.WebGUI {
    public interface IWebGUIService {
        Stream GetPage(string path);
        
        Dictionary<string, string> GetWebConsoleStrings();
        
        CoreInfo GetCoreInfo();
        
        void AddBrowserToStatistics();
    }
}
