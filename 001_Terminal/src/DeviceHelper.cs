/*
 * Drives a serially attached instrument through its text menus. Each operation writes a command
 * through the shared SerialCommunication, reads the reply and classifies it with CheckState
 * against the prompt patterns in _StateMapping. Navigation methods move between the main menu, GUI
 * mode, the Pico prompt and PBM, and most of them expect the device to already sit at one
 * particular prompt. Bulk transfers first switch the line speed with ChangeBaudRate, then hand the
 * port to a private XModem session that closes and later reopens the shared connection, and
 * finally switch the speed back. Program uploads stream a header-described binary in 1024-byte
 * blocks, or a text file line by line. A shared cancel flag and progress events let a caller watch
 * or stop long transfers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Terminal
{
    public class DeviceHelper
    {
        /// <summary>
        /// The one connection every command goes through; XModemReceiveBytes and XModemSendBytes
        /// close it for the length of a transfer and reopen it afterwards.
        /// </summary>
        SerialCommunication _Serial = null;

        string _DND = Encoding.ASCII.GetString(new byte[] { 0x11 }) + Encoding.ASCII.GetString(new byte[] { 0x08 });
        /// <summary>
        /// Every value except Unknown has an entry in _StateMapping, and CheckState looks a state
        /// up with the dictionary indexer, so it must only be given a mapped state.
        /// </summary>
        public enum States { Unknown = 0, DoNotDisturb, MainMenu, TimePrompt, Asleep, GUI, Password, Pico, PBM, YesNoPrompt, WaitingForEvent, DeploymentMenu, GUIcommandError, MMPCountDown}

        /// <summary>
        /// Chosen by DeviceInfo.Instrument from the configuration text that GetInfo reads.
        /// </summary>
        public enum Instruments { PST = 0, LV = 1, RAS = 2, MMP_ITP = 3, Unknown = 4 }

        /// <summary>
        /// Each entry is a two-slot array: a string array of patterns written in a small
        /// placeholder syntax ({w}, {c}, {s}, {1}, {9}), and a bool that, when true, makes
        /// CheckState anchor the pattern to the very end of the reply. The GUI entry, for example,
        /// only matches text whose last character is the prompt character, not one that merely
        /// contains it somewhere.
        /// </summary>
        private Dictionary<States,object[]> _StateMapping = new Dictionary<States, object[]>()
        {
            {States.DoNotDisturb, new Object[] {new string[] {Encoding.ASCII.GetString(new byte[] { 0x11 }) + Encoding.ASCII.GetString(new byte[] { 0x08 }) }, false}},
            {States.MainMenu, new object[] { new String[] { @"Selection{w}[{s}]{w}?{w}", @"Selection{w}?{w}" }, false }}, //note RAS and LV seem to be the only instruments that don't have the [time setting Y] prompt when exiting the GUI
            {States.TimePrompt, new object[] { new String[] { @"Change [N] ?", @"(Yes/No)", @"Change it [N] ?" }, false }},
            {States.Asleep, new object[] { new String[] { @"?",
                                                  @"Suspended ... "}, true }},
            {States.GUI, new object[] { new string[] { ">" }, true }},
            {States.Password, new object[] { new String[] { @"Password:" }, false }},
            {States.Pico, new object[] { new string[] { @"C:\>", @"CF2>", @"TOM8>" }, true }},
            {States.PBM, new object[] { new String[] { @"PBM>" }, true }},
            {States.YesNoPrompt, new object[] { new String[] { @"[N] ? " }, true }}, //this is prone to false positives, so be sure to match end of line; can then distinguish instrument based on what key was originally sent to it
            {States.WaitingForEvent, new object[] { new String[] { @"Waiting for Event " }, false }}, //bbram, only below main menu and when time until deployment is > 0, use string match expectedresponse
            {States.DeploymentMenu, new object[] { new String[] { @"Selection  [ ] ? " }, true }}, //careful regexp end of line match here
            {States.GUIcommandError, new object[] {new string[] { @"Invalid Command" }, false }}, //sometimes getting commands the MMP doesn't expect or won't recognize from the gui menu, so we should catch an error from that and try again
            {States.MMPCountDown, new object[] { new String[] { @" seconds" }, true }},

        };

        /// <summary>
        /// Only stores the connection; it neither opens the port nor talks to the device.
        /// </summary>
        public DeviceHelper(SerialCommunication Serial)
        {
            _Serial = Serial;
        }

        /// <summary>
        /// Checks if specified text meets the state condition
        /// </summary>
        /// <param name="_TextToCheck"></param>
        /// <returns></returns>
        public bool CheckState(States _State, string _TextToCheck)
        {
            //transforms 'special' text in regexp patterns
            String[] _ExpectedValues = ((String[])this._StateMapping[_State][0]).Select(_S => _S).ToArray();
            // The patterns were copied into a new array on the line above, so the in-place
            // rewriting below never changes the strings stored in _StateMapping. This flag comes
            // from the second slot of the entry and decides whether an end anchor is appended.
            bool _ExactMatch = (bool)this._StateMapping[_State][1];
            // Each of these characters gets a backslash in front so it is matched literally. The
            // backslash itself must stay first in the list; if it came later, the backslashes
            // already added for the other characters would be escaped a second time.
            string[] _SpecialCharacters = new string[] { "\\", ".", ",", "^", ":", ">", "<", "=", "!", "[", "]", "(", ")", "?", "*", "+"};
            // Placeholders are expanded only after escaping. Braces and digits are not in the
            // escape list, so a token such as {w} survives escaping intact. Example:
            // "Selection{w}?{w}" becomes "Selection{w}\?{w}" and then "Selection\s*\?\s*".
            string[,] _Patterns = new string[,] { {"{w}", @"\s*"}, {"{c}", "." }, {"{s}", ".*" }, { "{1}", @"\d" } , {"{9}", @"\d+"}};
            //match special regex characters
            for (int _S = 0; _S < _ExpectedValues.Length; _S++)
            {
                foreach (var _C in _SpecialCharacters)
                {
                    // Replaces every occurrence, so a pattern such as "C:\>" ends up with both its
                    // backslash and its ">" escaped.
                    _ExpectedValues[_S] = _ExpectedValues[_S].Replace(_C, @"\" + _C);
                }
                //special patterns
                for (int _P = 0; _P < _Patterns.Length / 2; _P++)
                {
                    _ExpectedValues[_S] = _ExpectedValues[_S].Replace(_Patterns[_P, 0], _Patterns[_P, 1]);
                }
                // \z matches only at the true end of the text; unlike $, it does not accept a
                // trailing newline. The exact PBM pattern therefore matches a reply ending in
                // "PBM>" but not one ending in "PBM>\r\n".
                _ExpectedValues[_S] = _ExpectedValues[_S] + (_ExactMatch ? @"\z" : String.Empty);
            }

            bool Result = false;
            // Stops at the first pattern that matches, so the result is true when any alternative
            // matches. Regex.IsMatch throws on a null input, so the text to check must not be
            // null.
            foreach (var _Ev in _ExpectedValues)
            {
                if (Result) break;
                Result = Regex.IsMatch(_TextToCheck, _Ev);
            }
            return Result;

            
        }

        //Sync Device
        public States GetCurrentState()
        {
            var State = States.Unknown;
            int _Timeout = 4000;
            // Sends an empty command with a 4000 ms window and classifies whatever reply arrives.
            // Only six of the states are ever tested here.
            var _Response = _Serial.WriteAndRead(String.Empty, _Timeout);
            // Checks run in this order and the first match wins, so a reply fitting several
            // patterns takes the earliest state. Pico and PBM come before GUI, because their
            // prompts also end in the GUI prompt ">". Anything else gives Unknown.
            if (CheckState(States.DoNotDisturb, _Response)) State = States.DoNotDisturb;
            else if (CheckState(States.Asleep, _Response)) State = States.Asleep;
            else if (CheckState(States.MainMenu, _Response)) State = States.MainMenu;
            else if (CheckState(States.Pico, _Response)) State = States.Pico;
            else if (CheckState(States.PBM, _Response)) State = States.PBM;
            else if (CheckState(States.GUI, _Response)) State = States.GUI;
            return State;
        }

        /// <summary>
        /// Attempts to wake device from sleep
        /// </summary>
        /// <returns></returns>
        public bool WakeUp(int Attempts)
        {
            int _Timeout = 4000;
            bool HasWakenUp = false;
            // The same single control byte that SendCtrlC sends; WakeUp, WakeUp_Fast and
            // EnterPicoDos all send it to interrupt the device.
            var _Command = Encoding.ASCII.GetString(new byte[] { 0x03 });
            // First try: if the reply after one interrupt is already the main menu, no further
            // branch runs and the method returns true.
            var _Response = _Serial.WriteAndRead(_Command, _Timeout);
            HasWakenUp = CheckState(States.MainMenu, _Response);
            if (!HasWakenUp)
            {
                // From PBM the method only goes back to the Pico prompt, and it counts reaching
                // that prompt as waking, even though the device is not at the main menu.
                if (CheckState(States.PBM, _Response))
                {
                    _Response = _Serial.WriteAndRead("pico", _Timeout);
                    if (CheckState(States.Pico, _Response)) HasWakenUp = true;
                }
                else if (CheckState(States.GUI, _Response) && !CheckState(States.Asleep, _Response))
                {
                    // From the GUI prompt, "exit" must bring back the main menu within 4000 ms for
                    // the call to count as a success.
                    _Response = _Serial.WriteAndRead("exit", _Timeout);
                    if (CheckState(States.MainMenu, _Response)) HasWakenUp = true;
                }
                else if (CheckState(States.Asleep, _Response) || CheckState(States.DoNotDisturb, _Response))
                {
                    // Each attempt sends one interrupt and reads its reply for up to 1500 ms, then
                    // sends three more with no wait, and finally reads a fresh reply to an empty
                    // command. Replies to the interrupts are thrown away, and only the main menu
                    // ends the loop. With Attempts zero or less no retry runs and the result stays
                    // false. A reply that matches none of the branches also returns false without
                    // a retry.
                    for (int i = 0; i < Attempts; i++)
                    {
                        _Serial.WriteAndRead(_Command, 1500, false);
                        _Serial.WriteAndRead(_Command + _Command + _Command, 0, false);
                        _Response = _Serial.WriteAndRead(String.Empty, _Timeout);
                        HasWakenUp = CheckState(States.MainMenu, _Response);
                        if (HasWakenUp) break;
                    }
                }
            }
            return HasWakenUp;
        }

        public bool WakeUp_Fast()
        {
            // Sends one interrupt, waits 800 ms, then sends two more, each after a 200 ms pause,
            // which takes about 1.2 s in all. No reply is read, so the returned true says nothing
            // about the state of the device.
            int _Attempts = 2; 

            var _Command = Encoding.ASCII.GetString(new byte[] { 0x03 });
            _Serial.Write(_Command, false);
            System.Threading.Thread.Sleep(800);
            for (int i = 0; i < _Attempts; i++)
            {
                System.Threading.Thread.Sleep(200);
                _Serial.Write(_Command, false);
            }

            return true;

        }

        //LV, PST, RAS sleep command
        public bool Sleep()
        {
            // Works from either the GUI prompt or the main menu. From GUI it first exits; from the
            // main menu it sends the "4" selection. Success is judged only by the last reply
            // matching an Asleep pattern, so a call made from any other prompt sends nothing
            // further and usually returns false.
            var _Response = _Serial.WriteAndRead(string.Empty);
            if (CheckState(States.GUI, _Response))
            {
                _Response = _Serial.WriteAndRead("exit",3000);
            }
            if (CheckState(States.MainMenu,_Response))
            {
                _Response = _Serial.WriteAndRead("4", 2000);
            }
            return CheckState(States.Asleep, _Response);
        }

        public bool WriteGUIPassword()
        {
            // Sends a fixed code and treats the GUI prompt in the reply as acceptance.
            // EnterGUIMode calls it only after the Password prompt has been seen.
            string _Code = "@#$";
            var _Response = _Serial.WriteAndRead(_Code);
            return CheckState(States.GUI, _Response);
        }

        public bool EnterGUIMode()
        {
            bool Success = false;
            
            // Requires the main menu. From any other prompt the method returns false after only
            // this empty command.
            var _Response = _Serial.WriteAndRead(string.Empty, 3000);
            if (CheckState(States.MainMenu, _Response))
            {
                // "!" must bring up the Password prompt within 500 ms; only then is the GUI code
                // sent.
                _Response = _Serial.WriteAndRead("!", 500);
                if (CheckState(States.Password, _Response))
                {
                    if (WriteGUIPassword()) Success = true;
                }
            }
            return Success;
        }


        public bool ChangeBaudRate(SerialCommunication.BaudRates BaudRate)
        {
            // Already running at the requested rate counts as success, and no command is sent in
            // that case.
            bool Success = true;

            if (_Serial.iBaudRate != BaudRate)
            {
                // Asks the device to switch first, then switches the local port to match. The
                // device must be at the GUI prompt, because the only proof of success is a GUI
                // prompt read at the new rate. If that check fails, the local port is left at the
                // new rate, so callers decide how to recover.
                var _Response = _Serial.WriteAndRead(String.Format("baud {0}", (int)BaudRate), 200);
                _Serial.ChangeSpeed(BaudRate);
                //Delay
                System.Threading.Thread.Sleep(300);
                //clear Buffer, send few consecutive empty CRs
                _Response = _Serial.WriteAndRead(String.Empty, 200);
                // Three empty commands at the new rate flush out stale bytes; only the reply to
                // the last one, read within 250 ms, is judged.
                _Response = _Serial.WriteAndRead(String.Empty, 200);
                _Response = _Serial.WriteAndRead(String.Empty, 250);
                //If we're in "GUI" prompt, Last command was accepted, if not, back to the old baud rate
                
                Success = CheckState(States.GUI, _Response);

            }
            return Success;
        }
        /// <summary>
        /// Downloads paramater pack from GUI, it handles baudrate change and change back
        /// </summary>
        /// <param name="BaudRate"></param>
        /// <returns></returns>
        public byte[] DownloadParameterPack(SerialCommunication.BaudRates BaudRate = SerialCommunication.BaudRates.n009600)
        {
            byte[] Result = null;
            // Saved so the line can be switched back once the transfer is over.
            var _OriginalBaudRate = _Serial.iBaudRate;
            // If the first switch is not confirmed, nothing is transferred and null is returned.
            if (ChangeBaudRate(BaudRate))
            {
                // Issues the transmit command and waits 1300 ms before the XModem receive takes
                // over the port at the new rate.
                var _Response = _Serial.WriteAndRead(String.Format("tx_parameters", (int)BaudRate), 1300);

                // Null unless the XModem session ended with end-of-file.
                Result = XModemReceiveBytes();
                System.Threading.Thread.Sleep(1000); //delay to wait for the instrument to be ready;

                // When the device does not confirm the switch back, the local port is returned to
                // the transfer rate, because the device was last confirmed at that rate.
                if (!ChangeBaudRate(_OriginalBaudRate))
                {
                    _Serial.ChangeSpeed(BaudRate);
                    System.Threading.Thread.Sleep(1000); //delay to wait for the instrument to be ready;
                }
            }
            return Result;
        }
        /// <summary>
        /// Uploads paramater pack to GUI, it handles baudrate change and change back
        /// </summary>
        /// <param name="BaudRate"></param>
        /// <returns></returns>
        public bool UploadParameterPack(byte[] _Parameters, SerialCommunication.BaudRates BaudRate = SerialCommunication.BaudRates.n009600)
        {
            bool Success = true;
            // Same switch, command, transfer and switch-back sequence as DownloadParameterPack,
            // but in the upload direction.
            var _OriginalBaudRate = _Serial.iBaudRate;
            if (ChangeBaudRate(BaudRate))
            {
                var _ParamsCopy = _Parameters;
                var _Response = _Serial.WriteAndRead(String.Format("rx_parameters", (int)BaudRate), 1300);

                if (_ParamsCopy != null)
                {
                    int Transfered = XModemSendBytes(_ParamsCopy);
                    // XModemSendBytes returns the number of bytes it queued, so any non-empty
                    // array that goes through without an exception counts as success.
                    Success = Transfered > 0;
                }
                System.Threading.Thread.Sleep(1000); //delay to wait for the instrument to be ready;

                // Same recovery as in DownloadParameterPack: if the device does not confirm the
                // original rate, the local port goes back to the transfer rate.
                if (!ChangeBaudRate(_OriginalBaudRate))
                {
                    _Serial.ChangeSpeed(BaudRate);
                    System.Threading.Thread.Sleep(1000); //delay to wait for the instrument to be ready;
                }
            }
            return Success;
        }
        public bool ExitGUIMode()
        {
            bool Success = false;

            // Requires the GUI prompt within 500 ms; from any other state the method returns false
            // after only this empty command.
            var _Response = _Serial.WriteAndRead(String.Empty, 500);
            if (CheckState(States.GUI, _Response))
            {
                _Response = _Serial.WriteAndRead("exit", 3000);
                if (CheckState(States.MainMenu, _Response))
                {
                    Success = true;
                }
            }
            return Success;
        }

        public bool WritePassword(String _Password)
        {
            bool Success = true;
            // A null or empty password is rejected before anything is sent.
            if (String.IsNullOrEmpty(_Password))
            {
                Success = false;
            }
            else
            {
                var _CheckMe = _Serial.WriteAndRead(_Password);
                // The reply is searched case-sensitively for these fragments. Leaving off the
                // first letter lets one fragment match both a capitalised and a lower-case word,
                // for example "Incorrect" and "incorrect".
                string[] _BadPasswordWords = { "ncorrect", "otice" };
                foreach (string _Bad in _BadPasswordWords)
                {
                    if (_CheckMe.Contains(_Bad))
                    {
                        Success = false;
                        break;
                    }
                }
                if (Success)
                {
                // After an accepted password the local port is forced to the 9600 rate, followed
                // by a 500 ms pause before the caller sends anything else.
                if (_Serial.iBaudRate != SerialCommunication.BaudRates.n009600) _Serial.ChangeSpeed(SerialCommunication.BaudRates.n009600);
                System.Threading.Thread.Sleep(500);
                }
            }
            return Success;
        }

        public bool EnterPicoDos(string AdminPassword, bool SetBootPico = false)
        {
            bool Success = false;
            var _Command = Encoding.ASCII.GetString(new byte[] { 0x03 });
            // The interrupt reply decides the path: already at the Pico prompt, or at the main
            // menu, from where the password route is taken. Any other reply returns false.
            var _Response = _Serial.WriteAndRead(_Command,3000);
            if (CheckState(States.Pico, _Response))
            {
                if (SetBootPico)
                {
                    // "boot pico" must answer with the Pico prompt for the method to succeed.
                    _Response = _Serial.WriteAndRead("boot pico", 3000);
                    if (CheckState(States.Pico, _Response))
                    {
                        Success = true;
                    }
                }
                else
                {
                    Success = true;
                }
            }
            else if (CheckState(States.MainMenu, _Response))
            {
                // "q" must bring up the Password prompt within 500 ms. Without SetBootPico,
                // success then rests on WritePassword accepting the password; no Pico prompt is
                // checked.
                _Response = _Serial.WriteAndRead("q", 500);
                if (CheckState(States.Password, _Response))
                {
                    if (WritePassword(AdminPassword))
                    {
                        if (SetBootPico)
                        {
                            _Response = _Serial.WriteAndRead("boot pico", 3000);
                            if (CheckState(States.Pico, _Response))
                            {
                                Success = true;
                            }
                        }
                        else
                        {
                            Success = true;
                        }
                    }
                }
            }
            return Success;
        }


        public bool ExitPicoDos(bool SetBootApp = false, SerialCommunication.BaudRates? RestoreToBaud = null)
        {
            bool Success = false;
            // Only works from the Pico prompt; any other reply to this empty command returns
            // false.
            var _Response = _Serial.WriteAndRead(String.Empty, 1000);
            if (CheckState(States.Pico, _Response))
            {
                if (SetBootApp)
                {
                    _Response = _Serial.WriteAndRead("boot app", 3000);
                    // Both the "boot app" and "app" branches expect the time-change prompt, answer
                    // it with an empty command, and then need the main menu within 8000 ms.
                    if (CheckState(States.TimePrompt, _Response))
                    {
                        _Response = _Serial.WriteAndRead(String.Empty, 8000);
                        if (CheckState(States.MainMenu, _Response))
                        {
                            Success = true;
                        }
                    }
                }
                else
                {
                    _Response = _Serial.WriteAndRead("app", 3000);
                    if (CheckState(States.TimePrompt, _Response))
                    {
                        _Response = _Serial.WriteAndRead(String.Empty, 8000);
                        if (CheckState(States.MainMenu, _Response))
                        {
                            Success = true;
                        }
                    }
                }
                // The baud restore only runs after the main menu was reached. It needs all three
                // steps to succeed: enter GUI, change the rate, and exit GUI. A failure at any
                // step turns the whole call into a failure.
                if (Success && RestoreToBaud != null) //did we succeed to get in GUI mode ?
                {
                    Success = false;
                    if (EnterGUIMode())
                    {
                        if (ChangeBaudRate((SerialCommunication.BaudRates)RestoreToBaud))
                        {
                            if (ExitGUIMode()) Success = true;
                        }
                    }
                }
            }
            return Success;
        }


        //Enters PBM from the pico prompt
        public bool EnterPBM()
        {
            bool Success = false;
            // Requires the Pico prompt; "pbm" must then answer with the PBM prompt within 2000 ms.
            var _Response = _Serial.WriteAndRead(String.Empty, 1000);
            if (CheckState(States.Pico, _Response))
            {
                _Response = _Serial.WriteAndRead("pbm", 2000);
                if (CheckState(States.PBM, _Response))
                {
                    Success = true;
                }
            }
            return Success;
        }

        public bool ExitPBM()
        {
            bool Success = false;
            // The reverse of EnterPBM: it needs the PBM prompt, and "pico" must bring back the
            // Pico prompt within 3000 ms.
            var _Response = _Serial.WriteAndRead(String.Empty, 1000);
            if (CheckState(States.PBM, _Response))
            {
                _Response = _Serial.WriteAndRead("pico", 3000);
                if (CheckState(States.Pico, _Response))
                {
                    Success = true;
                }
            }
            return Success;
        }
        public object TestTask()
        {
            // Returns null and has no other effect.
            return null;
        }

        public byte[] DownloadPreDeployment(SerialCommunication.BaudRates BaudRate = SerialCommunication.BaudRates.n009600)
        {
            byte[] Result = null;
            // Follows the same switch, command, XModem receive and switch-back sequence as
            // DownloadParameterPack, using the "predeploy" command.
            var _OriginalBaudRate = _Serial.iBaudRate;
            if (ChangeBaudRate(BaudRate))
            {
                var _Response = _Serial.WriteAndRead(String.Format("predeploy", (int)BaudRate), 1300);

                byte[] _Predeploy = XModemReceiveBytes();

                if (_Predeploy != null)
                {
                    Result = _Predeploy;
                }



                System.Threading.Thread.Sleep(1000); //delay to wait for the instrument to be ready;

                if (!ChangeBaudRate(_OriginalBaudRate))
                {
                    _Serial.ChangeSpeed(BaudRate);
                    System.Threading.Thread.Sleep(1000); //delay to wait for the instrument to be ready;
                }
            }
            return Result;
        }

        public bool StartDeployment()
        {
            bool Result = false;
            // Waits up to 10000 ms. Success is only the literal marker "*~* 1" appearing anywhere
            // in the reply. The same "*~*" marker prefixes values in the UpdateDateTime and
            // sensor-file replies.
            var _Response = _Serial.WriteAndRead("deploy", 10000);
            Result = _Response.Contains("*~* 1");
            return Result;
        }

        //Choice, 1:onload, 2:eep
        public byte[] DownloadOffloadData(int Choice, SerialCommunication.BaudRates BaudRate = SerialCommunication.BaudRates.n009600)
        {
            byte[] Result = null;
            var _OriginalBaudRate = _Serial.iBaudRate;
            if (ChangeBaudRate(BaudRate))
            {
                string _Command = String.Empty;
                // Any value other than 2, including 0 and negatives, selects the plain offload
                // command.
                switch (Choice)
                {
                    case 1:
                        _Command = "tx_offload";
                        break;
                    case 2:
                        _Command = "tx_offload_eep";
                        break;
                    default:
                        _Command = "tx_offload";
                        break;
                }
                // The reply text is not inspected; the XModem receive that follows decides the
                // result.
                var _Response = _Serial.WriteAndRead(_Command, 1300);

                byte[] _Offload = XModemReceiveBytes();

                if (_Offload != null)
                {
                    Result = _Offload;
                }



                System.Threading.Thread.Sleep(1000); //delay to wait for the instrument to be ready;

                if (!ChangeBaudRate(_OriginalBaudRate))
                {
                    _Serial.ChangeSpeed(BaudRate);
                    System.Threading.Thread.Sleep(1000); //delay to wait for the instrument to be ready;
                }
            }
            return Result;
        }

        public bool DownloadOffloadSensorFile(String FileName, SerialCommunication.BaudRates BaudRate = SerialCommunication.BaudRates.n009600)
        {
            bool Success = true;

            // Cleared at the start, so a cancel left over from an earlier transfer does not stop
            // this one.
            _CancelRequest = false;

            var _OriginalBaudRate = _Serial.iBaudRate;
            if (ChangeBaudRate(BaudRate))
            {
                string _Command = "tx_offload_sensor_file";
                var _Response = _Serial.WriteAndRead(_Command, 1300);
                // If the GUI rejects the command, no transfer is attempted, but the baud rate is
                // still switched back below.
                if (CheckState(States.GUIcommandError, _Response))
                {
                    Success = false;
                }
                else
                {
                    int _FileSize = 0;
                    try
                    {
                        // The file size is the text after the first "*~*". Example: "*~* 4096\r\n"
                        // gives 4096, because the conversion allows surrounding white space. A
                        // missing marker or any other text makes the conversion throw, and the
                        // size becomes 0.
                        _Response = _Response.Substring(_Response.IndexOf("*~*") + 3);
                        _FileSize = Convert.ToInt32(_Response);
                    }
                    catch (Exception e) { 
                        _FileSize = 0;
                    }
                    // The size is only used as the total in progress events; it does not limit how
                    // much data is received.
                    byte[] _Offload = XModemReceiveBytes(_FileSize);
 
                    if (_Offload != null)
                    {
                        // The target file is created or overwritten only when data was received;
                        // on failure no file is touched.
                        using (FileStream Stream = new FileStream(FileName, FileMode.Create, FileAccess.Write))
                        {
                            Stream.Write(_Offload, 0, _Offload.Length);
                            Stream.Flush();
                        }
                    }
                    else
                    {
                        Success = false;
                    }
                }
                System.Threading.Thread.Sleep(1000); //delay to wait for the instrument to be ready;

                if (!ChangeBaudRate(_OriginalBaudRate))
                {
                    _Serial.ChangeSpeed(BaudRate);
                    System.Threading.Thread.Sleep(1000); //delay to wait for the instrument to be ready;
                }
            }
            return Success;
        }




        /// <summary>
        /// Downsload XModem file using last setup baud rate
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public bool DownloadXmodemFile(String FileName)
        {
            bool Success = true;

            // Unlike DownloadOffloadSensorFile, no command is sent and no baud change is made, so
            // the device must already be sending over XModem at the current rate.
            _CancelRequest = false;

            
            int FileSize = 0;
            // With a size of 0, every progress event reports a total of 0;
            // DataTransferEventArgs.PercentComplete clamps the resulting value to 100.
            byte[] _Offload = XModemReceiveBytes(FileSize);

            if (_Offload != null)
            {

                using (FileStream Stream = new FileStream(FileName, FileMode.Create, FileAccess.Write))
                {
                    Stream.Write(_Offload, 0, _Offload.Length);
                    Stream.Flush();
                }
            } else
            {
                Success = false;
            }
            System.Threading.Thread.Sleep(1000); //delay to wait for the instrument to be ready;
            return Success;
        }

        /// <summary>
        /// Uploads XModem file using last setup baud rate
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public bool UploadXmodemFile(String FileName)
        {
            bool Success = true;

            // Clears the cancel flag so that an earlier cancel does not leave XModem events marked
            // as errors.
            _CancelRequest = false;

            byte[] _Offload = null;
            using (FileStream Stream = new FileStream(FileName, FileMode.Open, FileAccess.Read))
            {
                // The whole file is read into memory and sent in one XModem session.
                _Offload = new byte[Stream.Length];
                Stream.Read(_Offload, 0, _Offload.Length);
                Stream.Flush();
            }

            // The byte count returned is ignored and Success is never changed, so the method
            // returns true whenever nothing throws.
            XModemSendBytes(_Offload) ;
            System.Threading.Thread.Sleep(1000); //delay to wait for the instrument to be ready;
            return Success;
        }

        public bool UpdateDateTime(DateTime _DateTime)
        {
            bool Result = true;
            // The time goes out as an unsigned number produced by DataConversion.DateTimeToInt,
            // and the device is expected to echo it back.
            uint _Time = DataConversion.DateTimeToInt(_DateTime);
            var _Command = "settime " +  _Time;
            var _Response = _Serial.WriteAndRead(_Command, 500);
            try
            {
                // The echoed value sits between the first "*~*" and the first carriage return
                // after it. Example: sending "settime 12345" with the reply "*~*12345\r\n" gives
                // "12345", which equals the sent value, so the result is true. A missing carriage
                // return or non-numeric text throws inside the try and makes the result false.
                _Response = _Response.Substring(_Response.IndexOf("*~*") + 3);
                _Response = _Response.Substring(0, _Response.IndexOf("\r"));
                Result = Convert.ToUInt32(_Response) == _Time;
            } catch (Exception e)
            {
                Result = false;
            }
            
            return Result;
        }


        public DeviceInfo GetInfo(bool _UseCommand = false)
        {

            // Defaults are N/A strings, a minimum clock and Error set to true. Without _UseCommand
            // these are returned unchanged, so Error stays true.
            DeviceInfo Result = new DeviceInfo()
            {
                Config = "N/A",
                Serial = "N/A",
                Firmware = "N/A",
                Clock = DateTime.MinValue,
                Extra = new Dictionary<string, string>(),
                AcquisitionTime = DateTime.Now,
                Error = true
            };

            if (_UseCommand)
            {
                var _Command = "info";
                var _Response = _Serial.WriteAndRead(_Command, 750);
                try
                {
                    // The reply is split on ";" with empty pieces dropped. Each of the first four
                    // fields keeps the text after its first " - ". With fewer than four fields the
                    // indexing throws and Error stays true, but fields parsed before the failure
                    // keep their new values.
                    string[] _Details = _Response.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    Result.Config = _Details[0].Substring(_Details[0].IndexOf(" - ") + 3);
                    Result.Serial = _Details[1].Substring(_Details[1].IndexOf(" - ") + 3);
                    Result.Firmware = _Details[2].Substring(_Details[2].IndexOf(" - ") + 3);
                    // The clock text is parsed with US conventions, so the month comes before the
                    // day.
                    System.Globalization.CultureInfo _Format = new System.Globalization.CultureInfo("en-US");
                    _Format.DateTimeFormat.FullDateTimePattern = "MM/dd/yyyy HH:mm:ss";
                    Result.Clock = DateTime.Parse(_Details[3].Substring(_Details[3].IndexOf(" - ") + 3), _Format);
                    Result.Error = false;
                }
                catch (Exception e)
                {
                    Result.Error = true;
                }
            }


            return Result;
        }

        /// <summary>
        /// A plain holder for the fields GetInfo fills in, plus an instrument guess based on the
        /// configuration text.
        /// </summary>
        public class DeviceInfo
        {
            public string Config { get; set; }
            public string Serial { get; set; }
            public string Firmware { get; set; }
            public DateTime Clock { get; set; }
            public Dictionary<String, String> Extra { get; set; }

            public DateTime AcquisitionTime { get; set; }
            public bool Error { get; set; }

            public Instruments Instrument
            {
                get
                {
                    var _Instrument = Instruments.Unknown;
                    if (!String.IsNullOrEmpty(this.Config))
                    {
                        // The first substring found wins and the test is case-sensitive. A
                        // configuration containing both "PST" and "LV" counts as PST, and text
                        // with none of the four gives Unknown.
                        if (Config.Contains("PST")) _Instrument = Instruments.PST;
                        else if (Config.Contains("LV")) _Instrument = Instruments.LV;
                        else if (Config.Contains("RAS")) _Instrument = Instruments.RAS;
                        else if (Config.Contains("MMP")) _Instrument = Instruments.MMP_ITP;
                    }
                    return _Instrument;
                }
            }
        }
        /// <summary>
        /// Raised by the UploadProgram methods after each 1024-byte block, or after each 1024 bytes
        /// of text lines in the TT8 variant.
        /// </summary>
        public event EventHandler<DataTransferEventArgs> UploadProgress;
        public bool CancelRequested { get { return _CancelRequest; } }

        /// <summary>
        /// Shared by all transfers: set by CancelEvent, polled by the UploadProgram loops, and
        /// copied into the Error flag of XModem progress events.
        /// </summary>
        private bool _CancelRequest = false;
        /// <summary>
        /// Besides setting the flag, it cancels the XModem session that was most recently created,
        /// if there is one.
        /// </summary>
        public void CancelEvent()
        {
            _CancelRequest = true;
            if (_CurrentXModem != null)
            {
                _CurrentXModem.CancelFileTransfer();
            }
        }

        /// <summary>
        /// Replaced by every XModemReceiveBytes or XModemSendBytes call and never reset to null
        /// here, so it can refer to a session that has already ended.
        /// </summary>
        private XModem _CurrentXModem = null;

        /// <summary>
        /// Both XModem events pass the XModem session as the sender, not this helper.
        /// </summary>
        public event EventHandler<DataTransferEventArgs> XModemPacketReceived;
        public event EventHandler<DataTransferEventArgs> XModemPacketSent;


        /// <summary>
        /// Running byte counts for the current XModem transfer; each one is reset to 0 when its
        /// transfer begins.
        /// </summary>
        int _XModemBytesReceived = 0;
        int _XModemBytesSent = 0;

        public bool UploadProgram_Original(String ProgramPath, SerialCommunication.BaudRates BaudRate = SerialCommunication.BaudRates.n009600)
        {
            _CancelRequest = false;

            bool Success = true;


            var _OriginalBaudRate = _Serial.iBaudRate;
            using (FileStream Stream = new FileStream(ProgramPath, FileMode.Open))
            {
                // The first 28 bytes of the file form the header. That matches the packed size of
                // PCMHandler: one short, six ints and another short.
                byte[] _ProgramBytes = new byte[28]; // sizeof(PCMHandler)
                Stream.Read(_ProgramBytes, 0, _ProgramBytes.Length);
                PCMHandler PCM = DataConversion.BytesToStruct<PCMHandler>(_ProgramBytes, DataConversion.Endian.Big);
                byte[] _Response = null;
                // Rate, start address and transfer size are each written as 8 hex digits. Example:
                // a transfer size of 5000 gives "00001388".
                byte[] _LoadCommand = String.Format("LOAD {0:X8} {1:X8} {2:X8}\r", (int)BaudRate, PCM.StartAddress, PCM.TransferSize).Select(_S => (byte)_S).ToArray();

                // Reads the command length plus one byte. The expected acknowledgment byte is
                // accepted in either the last or the second-to-last position.
                _Response = _Serial.WriteAndReadBytes(_LoadCommand, _LoadCommand.Length + 1, 3000);
                if (_Response[_Response.Length - 1] != 0x2B)
                {
                    if (_Response[_Response.Length - 2] != 0x2B)
                    {
                        Success = false;
                        goto E;
                    }
                }
                // The rest of the load runs at the new rate: one byte is sent, and a single
                // expected reply byte must come back within 100 ms.
                _Serial.ChangeSpeed(BaudRate);
                _Response = _Serial.WriteAndReadBytes(new byte[] { 0x2B }, 1, 100);
                if (_Response[0] != 0x3D)
                {
                    Success = false;
                    goto E;
                }

                // Each framed block must be answered with the same single reply byte within 30 ms.
                // The progress figure is 1024 times the block number and can pass the total on the
                // last block. Example: a transfer size of 2500 gives 3 blocks and a last figure of
                // 3072, which PercentComplete clamps to 100.
                for (int _B = 0; _B < PCM.BlockCount; _B++)
                {
                    DataTransferEventArgs _UpdateMe = new DataTransferEventArgs(PCM.TransferSize, 1024 * (_B + 1));

                    _Response = _Serial.WriteAndReadBytes(PCM.GetBlock(Stream, _B), 1, 30);
                    if (_Response[0] != 0x3D)
                    {
                        Success = false;
                        _UpdateMe.Error = true;
                        break;
                    }
                    if (UploadProgress != null) UploadProgress(this, _UpdateMe);

                    // Cancel is checked only after a block has been accepted, so the block that
                    // was in flight always completes.
                    if (_CancelRequest)
                    {
                        Success = false;
                        _UpdateMe.Error = true;
                        break;
                    }
                }
                if (!Success) goto E;
                //complete transfer
                _Response = _Serial.WriteAndReadBytes(new byte[2], 1, 50);

                _Serial.ChangeSpeed(_OriginalBaudRate);


                // Zero bytes are removed from up to 7 reply bytes, and the last remaining byte
                // must be the expected prompt byte.
                _Response = _Serial.WriteAndReadBytes(new byte[1] { 0 }, 7, 500);
                _Response = _Response.Where(_W => _W != 0 && _W != 0).ToArray();
                if (_Response[_Response.Length - 1] != 0x3E) Success = false;
            }
        E:
            if (!Success) _Serial.ChangeSpeed(_OriginalBaudRate);
            return Success;
        }

        /// <summary>
        /// Same header, LOAD handshake and block loop as UploadProgram_Original. Only the closing
        /// sequence differs: a 1000 ms pause replaces the two zero bytes, and three single zero
        /// bytes follow. Only the third 7-byte read is checked for the final prompt byte.
        /// </summary>
        public bool UploadProgram_CF2(String ProgramPath, SerialCommunication.BaudRates BaudRate = SerialCommunication.BaudRates.n009600)
        {
            _CancelRequest = false;

            bool Success = true;
            

            var _OriginalBaudRate = _Serial.iBaudRate;
            using (FileStream Stream = new FileStream(ProgramPath, FileMode.Open))
            {
                byte[] _ProgramBytes = new byte[28]; // sizeof(PCMHandler)
                Stream.Read(_ProgramBytes, 0, _ProgramBytes.Length);
                PCMHandler PCM = DataConversion.BytesToStruct<PCMHandler>(_ProgramBytes, DataConversion.Endian.Big);
                byte[] _Response = null;
                byte[] _LoadCommand = String.Format("LOAD {0:X8} {1:X8} {2:X8}\r", (int)BaudRate, PCM.StartAddress, PCM.TransferSize).Select(_S => (byte)_S).ToArray();

                _Response = _Serial.WriteAndReadBytes(_LoadCommand, _LoadCommand.Length + 1, 3000);
                if (_Response[_Response.Length - 1] != 0x2B)
                {
                    if (_Response[_Response.Length - 2] != 0x2B)
                    {
                        Success = false;
                        goto E;
                    }
                }
                _Serial.ChangeSpeed(BaudRate);
                _Response = _Serial.WriteAndReadBytes(new byte[] { 0x2B }, 1, 100);
                if (_Response[0] != 0x3D)
                {
                    Success = false;
                    goto E;
                }

                for (int _B = 0; _B < PCM.BlockCount; _B++)
                {
                    DataTransferEventArgs _UpdateMe = new DataTransferEventArgs(PCM.TransferSize, 1024 * (_B + 1));

                    _Response = _Serial.WriteAndReadBytes(PCM.GetBlock(Stream, _B), 1, 30);
                    if (_Response[0] != 0x3D)
                    {
                        Success = false;
                        _UpdateMe.Error = true;
                        break;
                    }
                    if (UploadProgress != null) UploadProgress(this, _UpdateMe);

                    if (_CancelRequest)
                    {
                        Success = false;
                        _UpdateMe.Error = true;
                        break;
                    }
                }
                if (!Success) goto E;
                //complete transfer
                System.Threading.Thread.Sleep(1000);

                _Serial.ChangeSpeed(_OriginalBaudRate);

                
                _Response = _Serial.WriteAndReadBytes(new byte[1] { 0 },1, 50);
                _Response = _Serial.WriteAndReadBytes(new byte[1] { 0 }, 7, 1000);
                _Response = _Serial.WriteAndReadBytes(new byte[1] { 0 }, 7, 1000);
                
                _Response = _Response.Where(_W => _W != 0 && _W != 0).ToArray();
                if (_Response[_Response.Length - 1] != 0x3E) Success = false;
            }
            E:
            if (!Success) _Serial.ChangeSpeed(_OriginalBaudRate);
            return Success;
        }

        public bool UploadProgram_TT8(String ProgramPath, SerialCommunication.BaudRates BaudRate = SerialCommunication.BaudRates.n009600)
        {
            _CancelRequest = false;

            bool Success = true;

            var _OriginalBaudRate = _Serial.iBaudRate;
            FileInfo _Info = new FileInfo(ProgramPath);
            int _FileSize = Convert.ToInt32(_Info.Length);
            // Nothing from the file header is used here. A fixed load command must be answered
            // with the literal "Waiting for S Records ..." within 4000 ms.
            string _Command = String.Format("LO ;{0}", "B3");
            var _Response = _Serial.WriteAndRead(_Command, 4000);
            if (!_Response.Contains("Waiting for S Records ..."))
            {
                Success = false;
            }
            else
            {
                // The lines are sent at a fixed 57600 rate, after a 1000 ms pause once the switch
                // is made.
                _Serial.ChangeSpeed(SerialCommunication.BaudRates.n057600);
                System.Threading.Thread.Sleep(1000);
                int _SentBytes = 0;
                int _Block = 1;
                using (StreamReader Reader = new StreamReader(ProgramPath))
                {
                    while (!Reader.EndOfStream)
                    {
                        string _Line = Reader.ReadLine();
                        _Serial.Write(_Line, true);
                        // Each line counts as its length plus 2 for the line ending. One progress
                        // event is raised each time the count reaches the next multiple of 1024.
                        // Example: 500-character lines count 502 each, so the first event comes
                        // after the third line (1506) and the second after the fifth (2510).
                        _SentBytes += _Line.Length + 2;
                        if (_SentBytes >= 1024 * _Block)
                        {
                            DataTransferEventArgs _UpdateMe = new DataTransferEventArgs(_FileSize, 1024 * _Block);
                            if (UploadProgress != null) UploadProgress(this, _UpdateMe);
                            if (_CancelRequest)
                            {
                                Success = false;
                                _UpdateMe.Error = true;
                                break;
                            }
                            _Block++;
                        }
                    }
                    Reader.Close();
                    // A final event at the full file size is raised even when the loop stopped on
                    // a cancel.
                    if (UploadProgress != null) UploadProgress(this, new DataTransferEventArgs(_FileSize, _FileSize));
                }
                System.Threading.Thread.Sleep(1000);
                // Returns to a fixed 9600 rather than the rate in use before the call.
                _Serial.ChangeSpeed(SerialCommunication.BaudRates.n009600);
                _Serial.WriteAndReadBytes(new byte[] { 0xFF, 0x25 }, 1, 2000);
                // Up to 1024 reply bytes are collected for as long as 15000 ms. With the padding
                // NULs trimmed, the text must end at a Pico prompt.
                byte[] _Bytes = _Serial.WriteAndReadBytes(new byte[] { 0x59 }, 1024, 15000);
                _Response = Encoding.ASCII.GetString(_Bytes).Trim('\0');
                if (!CheckState(States.Pico, _Response)) Success = false;
            }
            return Success;
        }

        /// <summary>
        /// Sequential layout with Pack=1 keeps the 28-byte header free of gaps, so
        /// DataConversion.BytesToStruct can fill it field by field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct PCMHandler
        {
            public short typeCode; //0x600B, 0x401B
            public int textBytes;
            public int dataBytes;
            public int bssBytes;
            public int symBytes;
            public int reserved;
            public int textAddr;
            public short relFlag;

            /// <summary>
            /// The type code decides how the start address, the data offset, the size rounding and
            /// the final padding are worked out.
            /// </summary>
            internal bool IsApp { get { return typeCode == 0x600B; } }
            internal int TotalBytes { get { return textBytes + dataBytes; } }
            /// <summary>
            /// The file offset where the payload begins: 36 for the application type code, and 28
            /// (straight after the header) otherwise.
            /// </summary>
            internal int DataStartByte { get { return IsApp ? 36 : 28; } }


            /// <summary>
            /// For non-application files the load address is the fixed value 65536 instead of the
            /// header address.
            /// </summary>
            internal int StartAddress { get { return IsApp ? textAddr : 65536; } }
            /// <summary>
            /// With AdjustSize set, an application is rounded up to the next multiple of 65536 that
            /// lies strictly above its size. Example: 70000 bytes gives 131072, and exactly 65536
            /// also gives 131072. All other files transfer exactly textBytes plus dataBytes.
            /// </summary>
            internal int TransferSize { get { if (AdjustSize) { int Header = 65536; return IsApp ? Header * (1 + (TotalBytes / Header)): TotalBytes; }  else return TotalBytes; } }
            /// <summary>
            /// Rounds up to whole 1024-byte blocks. Example: 2500 bytes gives 3 blocks, and exactly
            /// 2048 gives 2.
            /// </summary>
            internal int BlockCount { get { return (TransferSize % 1024 != 0) ? (TransferSize / 1024)+1: (TransferSize/1024); } }
            internal bool AdjustSize { get { return textAddr >= 14942208; } }

            internal byte[] GetBlock(Stream _Stream, int BlockNumber, bool AddHeaders = true)
            {
                // Bytes beyond the file data stay 0xFF. A block lying entirely past TotalBytes,
                // possible when TransferSize was rounded up, is sent as all 0xFF.
                byte[] Data = new byte[1024];
                for (int i = 0; i < Data.Length; i++) Data[i] = 0xFF;
                if ((BlockNumber * Data.Length) < TotalBytes)
                {
                    _Stream.Seek(DataStartByte + BlockNumber * Data.Length, SeekOrigin.Begin);
                    for (int i = 0; i < Data.Length; i++)
                    {
                        if ((BlockNumber*Data.Length) + i >= (TotalBytes)) break;
                        // Copies one byte at a time and stops at TotalBytes, so header or trailing
                        // file bytes past the payload are never sent.
                        _Stream.Read(Data, i, 1);
                    }
                }
                //Resize block for proper transfer
                if (BlockNumber == (BlockCount - 1)) Array.Resize(ref Data, TransferSize - (BlockNumber * 1024));
                if (AddHeaders)
                {
                    List<byte> _Data = new List<byte>();
                    // A 2-byte length prefix is added, reversed into big-endian order on a
                    // little-endian host, plus two zero trailer bytes; a full block grows from
                    // 1024 to 1028 bytes.
                    _Data.AddRange(BitConverter.GetBytes((short)Data.Length).Reverse());
                    _Data.AddRange(Data);
                    _Data.AddRange(new byte[2]);
                    Data = _Data.ToArray();
                }
                //for APP files, the last block needs additional padding
                if (IsApp && AdjustSize && BlockNumber == BlockCount-1)
                {
                    // A fixed 28-byte table, the 4-byte big-endian TransferSize and two zero bytes
                    // (34 bytes in all) overwrite the end of the framed last block, including its
                    // trailer.
                    List<byte> Padding = new List<byte>() { 0x41, 0x70, 0x70, 0x42, 0x6C, 0x6F, 0x63, 0x6B, 0x43, 0x46, 0x3F, 0x00, 0x55, 0x53, 0x45, 0x52, 0xFF, 0xFF, 0xFF, 0xFF, 0x14, 0x67, 0x52, 0x33, 0xFF, 0xFF, 0xFF, 0xFF };
                    Padding.AddRange(BitConverter.GetBytes(TransferSize).Reverse());
                    Padding.AddRange(new byte[2]);
                    for (int i = 0; i < Padding.Count; i++) Data[Data.Length - Padding.Count + i] = Padding[i];
                }

                return Data;
            }

        }

        public byte[] XModemReceiveBytes(int _FileSize = 0)
        {
            // The shared connection is closed so a separate port with identical settings can be
            // opened for the XModem session; the finally block below reopens it.
            _Serial.Close();
            _XModemBytesReceived = 0; //reset transfer progress to 0
            ExtendedSerialPort Port = new ExtendedSerialPort(_Serial.iPortName, (int)_Serial.iBaudRate, _Serial.iParity, (int)_Serial.iDataBits, _Serial.iStopBits);
            // The same variant and numeric arguments are used for the send direction.
            _CurrentXModem = new XModem(Port, XModem.Variants.XModem1K, 26, 4);

            // A handler is attached to each new session, so handlers never pile up across calls.
            // Each packet adds to the running count, and _FileSize, which may be 0, becomes the
            // total in the progress event.
            _CurrentXModem.PacketReceived += delegate (XModem _sender, byte[] _Packet, bool _EndOfFileDetected)
            {
                _XModemBytesReceived += _Packet.Length;
                DataTransferEventArgs _UpdateProgress = new DataTransferEventArgs(_FileSize, _XModemBytesReceived);

                if (_CancelRequest) _UpdateProgress.Error = true;
                if (XModemPacketReceived != null) XModemPacketReceived(_CurrentXModem, _UpdateProgress);
            };

            byte[] Result = null;
            MemoryStream _Stream = new MemoryStream();
            // Only an end-of-file termination yields data, and any other outcome returns null.
            // Padding is trimmed with the same value given to the constructor. The XModem port is
            // released and the shared connection reopened even when the receive throws.
            try
            {
                XModem.TerminationReasonEnum _Result = _CurrentXModem.Receive(_Stream);
                if (_Result == XModem.TerminationReasonEnum.EndOfFile)
                {
                    Result = _Stream.ToArray();
                    Result = _CurrentXModem.TrimPaddingBytesFromEnd(Result, 26);
                }
            }
            finally
            {
                _CurrentXModem.Port.Close();
                _CurrentXModem.Port.Dispose();
                System.Threading.Thread.Sleep(200); //delay to wait for the instrument to be ready;
                _Serial.Open();
            }
            return Result;
        }

        public int XModemSendBytes(byte[] _Bytes)
        {
            _Serial.Close();
            ExtendedSerialPort Port = new ExtendedSerialPort(_Serial.iPortName, (int)_Serial.iBaudRate, _Serial.iParity, (int)_Serial.iDataBits, _Serial.iStopBits);
            _CurrentXModem = new XModem(Port, XModem.Variants.XModem1K, 26, 4);

            var XModem1K = _CurrentXModem;
            int Result = 0;
            _XModemBytesSent = 0; //reset transfer progress to 0
            // As in XModemReceiveBytes, the port is released and the connection reopened even when
            // the send throws.
            try
            {
                // Data is queued in slices of at most 1024 bytes; the session is begun with
                // Send(null) and closed with EndFile.
                int length = 1024;

                XModem1K.Send(null);

                for (int Offset = 0; Offset < _Bytes.Length; )
                {
                    // Offset is always a multiple of 1024, so the slice is the smaller of 1024 and
                    // what is left. Example: 2500 bytes goes out as 1024, 1024 and 452.
                    List<byte> _Data = new List<byte>(new ArraySegment<byte>(_Bytes,Offset,Math.Min(length,_Bytes.Length-((Offset/length)*length))));
                    XModem1K.AddToOutboundPacket(_Data.ToArray());
                    _XModemBytesSent += _Data.Count;

                    DataTransferEventArgs _UpdateProgress = new DataTransferEventArgs(_Bytes.Length, _XModemBytesSent);
                    if (_CancelRequest) _UpdateProgress.Error = true;
                    // Progress is reported after each slice is queued, with the array length as
                    // the total.
                    if (XModemPacketSent != null) XModemPacketSent(_CurrentXModem, _UpdateProgress);

                    Offset += length;
                }

                XModem1K.EndFile();
            }
            finally
            {
                _CurrentXModem.Port.Close();
                _CurrentXModem.Port.Dispose();
                System.Threading.Thread.Sleep(200); //delay to wait for the instrument to be ready;
                _Serial.Open();
            }

            // The count covers the bytes handed to the session, not bytes the receiver confirmed;
            // an empty array gives 0.
            Result = _XModemBytesSent;

            return Result;
        }

       

        public bool SendCR(States? _ExpectedResponse = null, int? ResponseDelay = null)
        {
            bool Result = true;
            // With no expected state the reply is read but ignored, and the result is always true.
            // The other Send helpers follow the same pattern, with a 2000 ms default window.
            var _Response = _Serial.WriteAndRead(String.Empty, ResponseDelay == null ? 2000 : (int)ResponseDelay);
            if (_ExpectedResponse != null)
            {
                Result = CheckState((States)_ExpectedResponse, _Response);
            }
            return Result;
        }

        public bool SendCurrentTime(States? _ExpectedResponse = null, int? ResponseDelay = null)
        {
            bool Result = true;
            // The local clock uses the same month-first layout that GetInfo parses.
            var _Data = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
            var _Response = _Serial.WriteAndRead(_Data, ResponseDelay == null ? 2000 : (int)ResponseDelay);
            if (_ExpectedResponse != null)
            {
                Result = CheckState((States)_ExpectedResponse, _Response);
            }
            return Result;
        }

        public bool SendYes(States? _ExpectedResponse = null, int? ResponseDelay = null)
        {
            bool Result = true;
            var _Data = "y";
            var _Response = _Serial.WriteAndRead(_Data, ResponseDelay == null ? 2000 : (int)ResponseDelay);
            if (_ExpectedResponse != null)
            {
                Result = CheckState((States)_ExpectedResponse, _Response);
            }
            return Result;
        }

        public bool SendNo(States? _ExpectedResponse = null, int? ResponseDelay = null)
        {
            bool Result = true;
            var _Data = "n";
            var _Response = _Serial.WriteAndRead(_Data, ResponseDelay == null ? 2000 : (int)ResponseDelay);
            if (_ExpectedResponse != null)
            {
                Result = CheckState((States)_ExpectedResponse, _Response);
            }
            return Result;
        }

        public bool SendG(States? _ExpectedResponse = null, int? ResponseDelay = null)
        {
            bool Result = true;
            
            // With no expected state the letter is only written and no reply is read.
            if (_ExpectedResponse != null)
            {
                var _Data = "G";
                var _Response = _Serial.WriteAndRead(_Data, ResponseDelay == null ? 2000 : (int)ResponseDelay);
                Result = CheckState((States)_ExpectedResponse, _Response);
            }
            else
            {
                var _Data = "G";
                _Serial.Write(_Data);
            }
            return Result;
        }

        public bool SendS(States? _ExpectedResponse = null, int? ResponseDelay = null)
        {
            bool Result = true;
            // Combines the "G" command with the same argument that SendAutoExec sends on its own.
            var _Data = "GS D:PROFILER";
            var _Response = _Serial.WriteAndRead(_Data, ResponseDelay == null ? 2000 : (int)ResponseDelay);
            if (_ExpectedResponse != null)
            {
                Result = CheckState((States)_ExpectedResponse, _Response);
            }
            return Result;
        }

        public bool SendAutoExec(States? _ExpectedResponse = null, int? ResponseDelay = null)
        {
            bool Result = true;
            // Like SendG, it writes without reading when no expected state is given.
            if (_ExpectedResponse != null)
            {
                var _Data = "D:PROFILER";
                var _Response = _Serial.WriteAndRead(_Data, ResponseDelay == null ? 2000 : (int)ResponseDelay);
                Result = CheckState((States)_ExpectedResponse, _Response);
            }
            else
            {
                var _Data = "D:PROFILER";
                _Serial.Write(_Data);
            }
            return Result;
        }

        public bool SendCtrlC(States? _ExpectedResponse = null, int? ResponseDelay = null)
        {
            bool Result = true;
            var _Data = Encoding.ASCII.GetString(new byte[] { 0x03 });
            // Sends the interrupt byte with the same third argument that the WakeUp retry loop
            // uses.
            var _Response = _Serial.WriteAndRead(_Data, ResponseDelay == null ? 2000 : (int)ResponseDelay, false);
            if (_ExpectedResponse != null)
            {
                Result = CheckState((States)_ExpectedResponse, _Response);
            }
            return Result;
        }

        public void SaveBytes(byte[] _Buffer)
        {
            // Overwrites a fixed file path that LoadBytes reads back.
            using (System.IO.FileStream Stream = new System.IO.FileStream(@"C:\Test\GUIParameterPack.bin", System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                Stream.Write(_Buffer, 0, _Buffer.Length);
                Stream.Flush();
                Stream.Close();
            }
        }
        public byte[] LoadBytes()
        {
            byte[] _Buffer = null;
            // Reads the whole file at the fixed path written by SaveBytes; a missing file makes
            // the FileStream constructor throw.
            using (System.IO.FileStream Stream = new System.IO.FileStream(@"C:\Test\GUIParameterPack.bin", System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                _Buffer = new byte[Stream.Length];
                Stream.Read(_Buffer, 0, _Buffer.Length);
                Stream.Flush();
                Stream.Close();
            }
            return _Buffer;
        }

        public class DataTransferEventArgs : EventArgs
        {
            public int TotalBytes { get; set; }
            public int TransferedBytes { get; set; }
            /// <summary>
            /// Only code inside this assembly can set Error; transfer methods set it when a cancel
            /// is pending.
            /// </summary>
            public bool Error { get; internal set; }
            /// <summary>
            /// Clamped to 100 because the block-based progress figures can pass the total. A total
            /// of 0 with bytes transferred gives infinity, which the clamp also turns into 100.
            /// </summary>
            public double PercentComplete { get { return Math.Min(100,((double)TransferedBytes / (double)TotalBytes) * 100.0D); } }
            public string TotalBytesString { get { return DataConversion.GetLenghtString(TotalBytes); } }
            public string TransferedBytesString { get {
                    // When a total is known, the transferred figure shown never exceeds it; with a
                    // total of 0 the raw count is shown.
                    if (TotalBytes != 0) return DataConversion.GetLenghtString(Convert.ToInt32(Math.Min(TotalBytes, TransferedBytes)));
                    else
                        return DataConversion.GetLenghtString(TransferedBytes); } }
            

            public DataTransferEventArgs(int TotalBytes, int TransferedBytes)
            {
                this.TotalBytes = TotalBytes;
                this.TransferedBytes = TransferedBytes;
                this.Error = false;
            }
        }
    }
}
