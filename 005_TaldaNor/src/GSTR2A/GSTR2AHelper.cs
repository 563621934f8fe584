using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OpenQA.Selenium;
using OpenQA.Selenium.Firefox;

namespace TaldaNor.GSTR2A
{
    /// <summary>
    /// The Firefox browser that MR drives on the GST portal. ffDir holds the driver
    /// (geckodriver) and, where it is shipped with the program, the browser itself;
    /// downloads are saved without asking into downloadDir. isHeaded = 0 runs it headless.
    /// </summary>
    public class GSTR2AHelper : IDisposable
    {
        private FirefoxDriverService service;

        public IWebDriver Driver { get; private set; }

        public GSTR2AHelper(TimeSpan commandTimeout, string ffDir, string downloadDir, int isHeaded = 0)
        {
            service = FirefoxDriverService.CreateDefaultService(ffDir);
            service.HideCommandPromptWindow = true;

            var options = new FirefoxOptions();
            foreach (var bin in new[] { Path.Combine(ffDir, "firefox", "firefox.exe"), Path.Combine(ffDir, "firefox.exe"), Path.Combine(ffDir, "firefox", "firefox") })
            {
                if (File.Exists(bin))
                {
                    options.BrowserExecutableLocation = bin;
                    break;
                }
            }
            if (isHeaded == 0)
            {
                options.AddArgument("-headless");
            }
            options.SetPreference("browser.download.folderList", 2);
            options.SetPreference("browser.download.dir", downloadDir);
            options.SetPreference("browser.download.useDownloadDir", true);
            options.SetPreference("browser.download.manager.showWhenStarting", false);
            options.SetPreference("browser.helperApps.neverAsk.saveToDisk", "application/zip,application/x-zip-compressed,application/octet-stream,application/json");
            options.SetPreference("pdfjs.disabled", true);

            Driver = new FirefoxDriver(service, options, commandTimeout);
            Driver.Manage().Timeouts().ImplicitWait = TimeSpan.FromSeconds(5);
        }

        public bool CheckIfElementExists(string css)
        {
            try
            {
                return Driver.FindElements(By.CssSelector(css)).Count > 0;
            }
            catch
            {
                return false;
            }
        }

        public bool BtnClick(string css)
        {
            try
            {
                var elem = Driver.FindElement(By.CssSelector(css));
                try
                {
                    elem.Click();
                }
                catch (WebDriverException)
                {
                    // covered by an overlay or outside the view: let the page's own handler run
                    ExecJS("arguments[0].click()", elem);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public object ExecJS(string js, params object[] args)
        {
            return ((IJavaScriptExecutor)Driver).ExecuteScript(js, args);
        }

        public bool SelectDDLByIndex(string css, int idx)
        {
            try
            {
                var options = Driver.FindElement(By.CssSelector(css)).FindElements(By.TagName("option"));
                if (idx < 0 || idx >= options.Count)
                {
                    return false;
                }
                options[idx].Click();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public IEnumerable<string> GetDDLItems(string css)
        {
            try
            {
                return Driver.FindElement(By.CssSelector(css)).FindElements(By.TagName("option")).Select(o => (o.Text ?? "").Trim()).ToList();
            }
            catch
            {
                return new List<string>();
            }
        }

        public string GetText(string css)
        {
            try
            {
                return Driver.FindElement(By.CssSelector(css)).Text;
            }
            catch
            {
                return string.Empty;
            }
        }

        public bool CheckIfTextContentExists(string css, string text)
        {
            try
            {
                return Driver.FindElements(By.CssSelector(css)).Any(e => (e.GetAttribute("textContent") ?? "").Contains(text));
            }
            catch
            {
                return false;
            }
        }

        public void Dispose()
        {
            try
            {
                if (Driver != null)
                {
                    Driver.Quit();
                    Driver.Dispose();
                }
            }
            catch { }
            Driver = null;

            try
            {
                if (service != null)
                {
                    service.Dispose();
                }
            }
            catch { }
            service = null;
        }
    }
}
