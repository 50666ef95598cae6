/*
 * Starts an external application through the shell, passing it either a filled-in argument
 * template or the quoted image path. The constructor fixes the mode, template and executable path;
 * each Execute call builds the arguments from them, launches the process and reports whether it
 * was started.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace DrataVo
{
    public class LaunchProgram
    {
        /// <summary>
        /// Chooses how Execute fills the template: 0 leaves it as written, 1 inserts the original
        /// image path, 2 the image path, 3 both.
        /// </summary>
        int _nCmdType;
        string _strCmdArg;
        string _strAppPath;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nCmdType">Launch Mode</param>
        /// <param name="strCmdArg">Command Args</param>
        /// <param name="strAppPath">Executible Path</param>
        public LaunchProgram(int nCmdType, string strCmdArg, string strAppPath)
        {
            _nCmdType = nCmdType;
            _strCmdArg = strCmdArg;
            _strAppPath = strAppPath;
        }

        /// <summary>
        /// Execute the launch type based on the selection and launch the selected Launch app
        /// </summary>
        public bool Execute(string strImageFile, string strOrgImageFile)
        {
            bool blReturn = false;
            // Stops only when the image path is empty but an original path was given; other empty
            // combinations go on and are passed as an empty quoted string.
            if ((strImageFile.Length == 0) && (strOrgImageFile.Length != 0))
            {
                return blReturn;
            }

            try
            {
                string imagearg = strImageFile;
                string strCmdArgs = string.Empty;
                string strArgs = string.Empty;
                // Both paths are wrapped in double quotes so that paths with spaces reach the
                // program as single arguments.
                strCmdArgs = "\"" + imagearg + "\"";
                string strOrgImg = string.Empty;
                strOrgImg = "\"" + strOrgImageFile + "\"";
                string appPath = _strAppPath;
                // With no executable path nothing is started and the result stays false.
                if (appPath.Length != 0)
                {
                    if (_strCmdArg.Length != 0)
                    {
                        // The template is saved here and restored after the switch, so its
                        // placeholders remain for the next call on this instance. For example,
                        // mode 1 with template "-open <Image>" and original file scan.tif yields
                        // -open "scan.tif".
                        string strOrgCmdArg = _strCmdArg;
                        switch (_nCmdType)
                        {
                            case 0:
                                break;
                            case 1:
                                //cmd arg sends image
                                _strCmdArg = _strCmdArg.Replace("<Image>", strOrgImg);
                                break;
                            case 2:
                                ////cmd args sends text
                                _strCmdArg = _strCmdArg.Replace("<Text>", strCmdArgs);
                                break;
                            case 3:
                                //cmd args sends text and or image
                                _strCmdArg = _strCmdArg.Replace("<Image>", strOrgImg);
                                // When both quoted paths are the same, ignoring case, the <Text>
                                // placeholder is left as written in the arguments.
                                if (!strOrgImg.Equals(strCmdArgs, StringComparison.OrdinalIgnoreCase))
                                {
                                    _strCmdArg = _strCmdArg.Replace("<Text>", strCmdArgs);
                                }
                                // For an executable whose name without extension is outlook in any
                                // case, the original file is also appended as one more quoted
                                // argument.
                                if (Path.GetFileNameWithoutExtension(appPath).ToLower() == "outlook")
                                {
                                    _strCmdArg = _strCmdArg + " \"" + strOrgImageFile + "\""; 
                                }
                                break;
                            default:
                                break;
                        }
                        strArgs = _strCmdArg;
                        _strCmdArg = strOrgCmdArg;
                    }
                    else
                    {
                        // With no template, outlook receives /a followed by the quoted original
                        // file; any other program gets just the quoted image path.
                        if (Path.GetFileNameWithoutExtension(appPath).ToLower() == "outlook")
                        {
                            strArgs = "/a \"" + strOrgImageFile + "\"";
                        }
                        else
                        {
                            strArgs = strCmdArgs;
                        }
                    }
                    Process commandExe = new Process();
                    commandExe.StartInfo.FileName = appPath;
                    commandExe.StartInfo.Arguments = strArgs;
                    // Shell execution lets appPath name a document or a registered program;
                    // Dispose only releases this handle and leaves the started program running.
                    commandExe.StartInfo.UseShellExecute = true;
                    commandExe.Start();
                    commandExe.Dispose();
                    blReturn = true;
                }
            }
            catch (Exception ex)
            {
                // A failed start is logged and reported as false.
                LogUtility.Logger.WriteLog(ex.Message, "Execute()");
                blReturn = false;
            }
            return blReturn;
        }
    }
}
