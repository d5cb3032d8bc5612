/*
 * Runs an external program and captures its standard output and standard error line by line
 * through asynchronous event handlers. Run resets both buffers, starts the process, waits with an
 * optional timeout, kills the process when that time runs out, and then writes the captured text
 * to the log when one is given. Output and Error expose the buffers after Run and return empty
 * strings before the first run.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace IXVIRO.Common
{
    public class ExecuteCommand
    {
        /// <summary>
        /// The exit code that Run returns when it had to kill the process on timeout.
        /// </summary>
        const int kProcessTimedout = 1;
        StringBuilder mOutput;
        StringBuilder mError;

        public ExecuteCommand()
        {
        }

        public string Output
        {
            get
            {
                string output = string.Empty;
                if (this.mOutput != null)
                {
                    output = this.mOutput.ToString();
                }

                return output;
            }
        }

        public string Error
        {
            get
            {
                string error = string.Empty;
                if (this.mError != null)
                {
                    error = this.mError.ToString();
                }

                return error;
            }
        }

        /// <summary>
        /// Empty lines are dropped; each kept line is added on a new line indented by two spaces,
        /// while error lines get one space.
        /// </summary>
        private void OutputDataHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            if (!String.IsNullOrEmpty(outLine.Data))
            {
                mOutput.Append(Environment.NewLine + "  " + outLine.Data);
            }
        }

        private void ErrorDataHandler(object sendingProcess, DataReceivedEventArgs errLine)
        {
            if (!String.IsNullOrEmpty(errLine.Data))
            {
                mError.Append(Environment.NewLine + " " + errLine.Data);
            }
        }

        public int Run(string exePath, string args, LogObj log = null, bool createNoWindow = false, int timeout = 0)
        {
            int exitCode = -1;

            Process cmd = new Process();
            cmd.StartInfo.FileName = exePath;
            cmd.StartInfo.Arguments = args;
            cmd.StartInfo.CreateNoWindow = createNoWindow;
            cmd.StartInfo.UseShellExecute = false;
            cmd.StartInfo.RedirectStandardOutput = true;

            cmd.OutputDataReceived += new DataReceivedEventHandler(OutputDataHandler);
            // The buffers are created before Start so that the handlers have a target as soon as
            // lines arrive.
            this.mOutput = new StringBuilder();

            cmd.StartInfo.RedirectStandardError = true;
            cmd.ErrorDataReceived += new DataReceivedEventHandler(ErrorDataHandler);
            this.mError = new StringBuilder();

            cmd.Start();
            cmd.BeginOutputReadLine();
            cmd.BeginErrorReadLine();

            // A timeout of 0 means waiting without a practical limit. The loop polls in 1000 ms
            // steps, so the limit rounds up to whole seconds: a timeout of 2500 allows waits at tp
            // 0, 1000 and 2000, about 3000 ms in all.
            if (timeout == 0) timeout = Int32.MaxValue;
            for (int tp = 0; cmd.HasExited == false && tp < timeout; tp += 1000)
                cmd.WaitForExit(1000);

            if (!cmd.HasExited)
            {
                string msg = "\nERROR: Process has timed out (ran for more than " + timeout.ToString() + " milliseconds)!\n";
                mOutput.Append(msg);
                mError.Append(msg);
                cmd.Kill();
                exitCode = kProcessTimedout;
            }
            else
            {
                // The parameterless WaitForExit also waits until the redirected streams reach
                // their end, so the handlers have added every remaining line before the buffers
                // are read.
                cmd.WaitForExit();
                exitCode = cmd.ExitCode;
                cmd.Close();
            }

            // The output is written only when a log is given and something was captured; error
            // text is then appended separately.
            if (mOutput.Length > 0 && log != null)
            {
                try
                {
                    log.Write("\nOUTPUT\n{0}\n", this.mOutput.ToString());
                }
                catch (Exception ex)
                {
                    log.Write("\nOUTPUT\nStringBuilder exception: {0}\n", ex.ToString());
                }
            }

            if (this.Error != string.Empty && log != null)
                log.Write(Error + "\n");
            return exitCode;
        }
    }
}
