/*
 * Runs XtractorSync jobs in-process against the platform that the shared PlatformFixture
 * initialised, using the fixture's folder, x.config, users_datasets.csv and key pair. Each test
 * writes its users into the CSV file, runs jobs through Run and counts the messages printed. The
 * platform keeps users across tests, so every instance puts a random id into its email addresses.
 * Some tests copy x.config with one value changed to provoke failures, and one serves a failing
 * platform of its own.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xtractor.Cryptography;
using Xtractor.Logging;
using Xtractor.Sync;
using Xtractor.Utils;
using Xunit;

namespace Xtractor.Tests
{
    [Collection("Platform")]
    public class PlatformTests : IDisposable
    {
        private readonly PlatformFixture _platform;
        private readonly string _previousFolder = Directory.GetCurrentDirectory();
        private readonly string _id = Guid.NewGuid().ToString("N").Substring(0, 8);

        public PlatformTests(PlatformFixture platform)
        {
            _platform = platform;
            // The current directory is process-wide, and the Platform collection keeps these tests
            // from running in parallel with each other; Dispose restores it.
            Directory.SetCurrentDirectory(platform.Folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previousFolder);
        }

        // Runs one job as Program does, with `typed` at the console; returns what it printed.
        internal static string Run(Action<XtractorSync> job, string configuration = "x.config", bool manual = false,
            string typed = "")
        {
            TextWriter previousOut = Console.Out;
            TextReader previousIn = Console.In;
            var output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(typed));
            try
            {
                // XtractorSync is constructed inside the try because the constructor itself can
                // throw, which is why the wrong-token test passes an empty job.
                job(new XtractorSync(configuration, manual));
            }
            finally
            {
                // The console is restored even when the job throws, so later tests print to the
                // real console again; in that case no output is returned.
                Console.SetOut(previousOut);
                Console.SetIn(previousIn);
            }
            return output.ToString();
        }

        /// <summary>
        /// Escaping makes dots and | in messages match literally, and only non-overlapping matches
        /// are counted.
        /// </summary>
        internal static int Count(string output, string message) => Regex.Matches(output, Regex.Escape(message)).Count;

        private string Jane => $"jane.{_id}@acme.example";
        private string John => $"john.{_id}@acme.example";

        private void WriteUsers(string phoneNumber = "555-0100")
        {
            // Keeps the header line that init wrote and adds two rows in its column order: full
            // name, corporate email, personal email, phone number. John's corporate email is upper
            // case in the file yet lower case in the assertions.
            File.WriteAllText("users_datasets.csv", File.ReadAllLines("users_datasets.csv")[0] + "\n" +
                $"\"Doe, Jane\",{Jane},jane.{_id}@mail.example,{phoneNumber}\n" +
                $"John Roe,{John.ToUpper()},john.{_id}@mail.example,555-0101\n");
        }

        [Fact]
        public void InitWritesTheConfigurationKeysAndTemplateAndUploadsTheKeyOnce()
        {
            Assert.Contains("Uploaded Public Key on the EvtaVo Platform.", _platform.InitOutput);
            Assert.Contains("Configuration File created.", _platform.InitOutput);
            Assert.Contains("sourceType: CSV", File.ReadAllText("x.config"));
            Assert.True(File.Exists("acme-private-key.pem"));
            Assert.Equal("[Primary] Full Name,[Primary] Corporate Email,[Primary] Personal Email,[Primary] Phone Number",
                File.ReadAllLines("users_datasets.csv")[0]);

            // Init already uploaded the key, so the platform refuses a second upload.
            Assert.Throws<PublicKeyAlreadyExist>(() => Run(sync => sync.UploadPublicKey("acme-public-key.pem")));
        }

        [Fact]
        public void AddAddsAndMailsEachUserOnceAndStatusShowsThemActive()
        {
            WriteUsers();

            string added = Run(sync => sync.AddEmployee());
            Assert.Equal(2, Count(added, "Added User on the EvtaVo Platform."));
            Assert.Equal(2, Count(added, "Employee Details sent to his Personal Mail."));
            // Adding the same rows again reports both users as already existing.
            Assert.Equal(2, Count(Run(sync => sync.AddEmployee()), "User already Exists."));
            string status = Run(sync => sync.GetStatusEmployee());
            Assert.Contains($"User found Active on the EvtaVo Platform. | Corporate Email: {John}", status);
            Assert.Equal(2, Count(status, "User found Active"));
        }

        [Fact]
        public void DeactivateThenActivateChangeTheStatusOnce()
        {
            WriteUsers();
            Run(sync => sync.AddEmployee());

            Assert.Equal(2, Count(Run(sync => sync.DeactivateEmployee()), "Deactivated User on the EvtaVo Platform."));
            Assert.Equal(2, Count(Run(sync => sync.GetStatusEmployee()), "User found Inactive"));
            // Repeating a change reports the state the user is already in instead of changing it
            // again.
            Assert.Equal(2, Count(Run(sync => sync.DeactivateEmployee()), "User found Deactivated."));
            Assert.Equal(2, Count(Run(sync => sync.ActivateEmployee()), "Activated User on the EvtaVo Platform."));
            Assert.Equal(2, Count(Run(sync => sync.ActivateEmployee()), "User already found Activated."));
            Assert.Equal(2, Count(Run(sync => sync.GetStatusEmployee()), "User found Active"));
        }

        [Fact]
        public void UpdateSendsTheChangedData()
        {
            WriteUsers();
            Run(sync => sync.AddEmployee());
            // Only Jane's phone number changes, from 555-0100 to 555-0199, yet both users are
            // reported as updated.
            WriteUsers("555-0199");

            Assert.Equal(2, Count(Run(sync => sync.UpdateEmployee()), "Updated User on the EvtaVo Platform."));
        }

        [Fact]
        public void ManualSourceTakesTheUsersTypedIn()
        {
            WriteUsers();
            Run(sync => sync.AddEmployee());

            // The typed list of addresses ends with an empty line. The upper-case form of John's
            // address still deactivates him, as the status below shows.
            string deactivated = Run(sync => sync.DeactivateEmployee(), manual: true, typed: $"{John.ToUpper()}\n\n");
            Assert.Equal(1, Count(deactivated, "Deactivated User on the EvtaVo Platform."));
            string status = Run(sync => sync.GetStatusEmployee(), manual: true, typed: $"{Jane}\n{John}\n\n");
            Assert.Contains($"User found Active on the EvtaVo Platform. | Corporate Email: {Jane}", status);
            Assert.Contains($"User found Inactive on the EvtaVo Platform. | Corporate Email: {John}", status);
            Assert.Contains("Activated User", Run(sync => sync.ActivateEmployee(), manual: true, typed: $"{John}\n\n"));
            // Each user is typed as corporate email, full name, personal email and phone number.
            // John's personal email is left empty, so only Jane is updated and John is reported by
            // name.
            string updated = Run(sync => sync.UpdateEmployee(), manual: true,
                typed: $"{Jane}\nJane Doe\njane.new@mail.example\n555-0199\n{John}\nJohn Roe\n\n555-0101\n\n");
            Assert.Equal(1, Count(updated, "Updated User on the EvtaVo Platform."));
            Assert.Contains("User Attributes not Found. | User Name: John Roe", updated);
        }

        [Fact]
        public void UsersNotOnThePlatformAreNotFound()
        {
            string unknown = $"nobody.{_id}@acme.example\n\n";

            Assert.Contains("User Identifier not Found.", Run(sync => sync.GetStatusEmployee(), manual: true, typed: unknown));
            Assert.Contains("User Identifier not Found.", Run(sync => sync.ActivateEmployee(), manual: true, typed: unknown));
            Assert.Contains("User Identifier not Found.", Run(sync => sync.DeactivateEmployee(), manual: true, typed: unknown));
            Assert.Contains("User Identifier not Found.", Run(sync => sync.UpdateEmployee(), manual: true,
                typed: $"nobody.{_id}@acme.example\nNo Body\nno@mail.example\n555-0000\n\n"));
            // The log file in the fixture folder ends with the not-found entry of the last job.
            Assert.EndsWith($"EmployeeIdNotFound | Corporate Email: nobody.{_id}@acme.example", File.ReadAllLines("xtractor.log").Last());
        }

        [Fact]
        public void WrongAccessTokenIsInvalidAuthorizationAttributes()
        {
            // Changes the token's first character to A, which the fixture's token does not start
            // with, so the platform answers unauthorized.
            File.WriteAllText($"wrong-token-{_id}.config", File.ReadAllText("x.config")
                .Replace(PlatformFixture.AccessToken, "A" + PlatformFixture.AccessToken.Substring(1)));

            Assert.Throws<InvalidAuthorizationAttributes>(() => Run(sync => { }, $"wrong-token-{_id}.config"));
        }

        [Fact]
        public void FailuresOtherThanUnauthorizedAreConnectionErrors()
        {
            // The platform has no route under this base path, so the token check fails with a
            // status other than 401 and is raised as HttpRequestException.
            File.WriteAllText($"wrong-path-{_id}.config", File.ReadAllText("x.config")
                .Replace(PlatformFixture.ServerUrl, PlatformFixture.ServerUrl + "/evtavo"));
            Assert.Throws<HttpRequestException>(() => Run(sync => { }, $"wrong-path-{_id}.config"));

            // A platform that accepts the access token, then answers every other call with 500.
            var freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            // Binding port 0 lets the system pick a free port, which is released so that the
            // HttpListener below can take it.
            string failingUrl = $"http://127.0.0.1:{((IPEndPoint)freePort.LocalEndpoint).Port}";
            freePort.Stop();
            var failingPlatform = new HttpListener();
            failingPlatform.Prefixes.Add(failingUrl + "/");
            failingPlatform.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext context = failingPlatform.GetContext();
                    // Only the token check succeeds, so constructing XtractorSync works while the
                    // job's own calls get 500.
                    context.Response.StatusCode = context.Request.Url.AbsolutePath.EndsWith("verify-access-token") ? 200 : 500;
                    context.Response.Close();
                }
            });
            try
            {
                File.WriteAllText($"failing-{_id}.config", File.ReadAllText("x.config").Replace(PlatformFixture.ServerUrl, failingUrl));
                Assert.Throws<HttpRequestException>(() => Run(sync => sync.AddEmployee(), $"failing-{_id}.config"));
                Assert.Throws<HttpRequestException>(() => Run(sync => sync.FetchCsvTemplate($"template-{_id}.csv"), $"failing-{_id}.config"));
                // The failed template download leaves no file behind.
                Assert.False(File.Exists($"template-{_id}.csv"));
            }
            finally
            {
                // Stopping the listener makes the loop's pending GetContext fail, which ends the
                // background task.
                failingPlatform.Stop();
            }
        }

        [Fact]
        public void DataSignedWithAnotherKeyDoesNotMatchTheUploadedKey()
        {
            WriteUsers();
            // A second key pair, whose public key the platform never received.
            new XtractorCryptography(new XtractorLogMessage(), new GenerateConsoleMessage())
                .GenerateOrganizationKeyPair($"other-{_id}");
            // Only the private key path changes, so the data is signed with the other key while
            // the platform still holds acme's public key.
            File.WriteAllText($"other-key-{_id}.config", File.ReadAllText("x.config")
                .Replace("acme-private-key.pem", $"other-{_id}-private-key.pem"));

            string added = Run(sync => sync.AddEmployee(), $"other-key-{_id}.config");

            // The signatures of both users fail the platform's check.
            Assert.Equal(2, Count(added, "Invalid Employee Signature."));
        }
    }
}
