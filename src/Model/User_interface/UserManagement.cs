/*
 * Logs a user in by name and turns a user level into two button-visibility flags. "Factory" with
 * the password from the application setting "FactoryPassword" gets level 2, a wrong Factory
 * password gets level 0, and every other name gets level 1. Connect_user stores the result in
 * userLevel, along with userName and pwd.
 */
using System;
using System.Configuration;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using GenericNet.Model.Network;
using GenericNet.Model.Node;
using GenericNet.Model.Serial_communication;
using Configuratore_XC3.Model.Tree;
using Configuratore_XC3.Model.Common;



namespace GenericNet.Model.User_interface
{
    public class UserManagement
    {
        /// <summary>
        /// Connection from type_connection (datagrid) and combobox (Customer, Factory)
        /// </summary>
        /// <param name=user></param>
        /// <param name=password></param>
        /// <param name=sc></param>
        /// <returns>
        /// a : status connection
        /// userLevel : 0 (unlogged), 1 (Customer), 2 (Factory), 3 (...)   
        /// </returns>

        public int userLevel;
        public string userName ="";
        public string pwd = "";
        
        // -------------------- USER CONNECT ---------------- //
        public bool Connect_user(string user, string password, serial_communication sc)
        {
            // Every outcome stores userName and pwd, including a rejected Factory login; only that
            // rejection returns false and sets level 0.
            bool a = false;
            switch (user)
            {
                case "Customer":
                    // Customer logins also send a read command to the device through extract_pwd
                    // before being accepted, and any failure in that read is swallowed there.
                    extract_pwd(sc);
                    a = true;
                    userLevel = (int)Class_user.Level.LEVEL_1;      //CUSTOMER
                    break;
                case "Factory":
                    if (password == ConfigurationManager.AppSettings["FactoryPassword"])			        //customer(L1) e factory (L2)
                    {
                        a = true;
                        userLevel = (int)Class_user.Level.LEVEL_2;   //FACTORY
                    }
                    else
                    {
                        a = false;
                        userLevel = (int)Class_user.Level.LEVEL_0;   //UNLOGGED
                    }
                    break;
                // Any other name is accepted at level 1 without checking the password.
                default:
                    a = true;
                    userLevel = (int)Class_user.Level.LEVEL_1;
                    break;
            }
            userName = user;
            pwd = password;
            return a;
        }
        // -------------------- USER DISCONNECT ---------------- //
        public string Disconnect_user()
        {
            // Returns a fixed label and leaves userLevel, userName and pwd unchanged.
            return "User";
        }

        //  --------------------- FUNCTION EXTRACT PWD ---------------------

        public void extract_pwd(serial_communication sc)
        {
            string sPWD_encr = null;
            string cmd, sRetVal;
            int tempbyte, isTermo, i;

            int tcount = 0;
            try
            {
                Class_node n = new Class_node();
                cmd = "D ";
                cmd += sc.Str4Hex(1L);
                cmd += " : 0001";
                sPWD_encr = sc.send_cmd(cmd);

                // An empty reply skips the parsing. Otherwise the first character is read as one
                // hex digit and the next 16 characters are taken, so a reply shorter than 17
                // characters throws and the empty catch ignores it.
                if (sPWD_encr.Length > 0)
                {
                    tempbyte = Convert.ToInt16(sPWD_encr.Substring(tcount, 1), 16); tcount++;
                    string pwdV = sPWD_encr.Substring(tcount, 16); tcount += 16;
                }
            }
            catch (Exception)
            {
            }
        }

        // ----------- FUNCTION CHECK_COMBOBOX_USERLEVEL ----- //

        // Tuple <bool,bool>
        //1 : `_ButtonVisibilityL2`
        //2 : `_ButtonVisibilityL3`

        public Tuple<bool, bool> check_lvl(bool _ButtonVisibilityL2, bool _ButtonVisibilityL3, int type_user)
        {
            // Levels 0 and 1 hide both flags, level 2 shows only the first, and level 3 shows
            // both; any other value returns the two inputs unchanged.
            if (type_user == (int)Class_user.Level.LEVEL_1 || type_user == (int)Class_user.Level.LEVEL_0)                       //LEVEL CUSTOMER O UNLOGGED
            {
                _ButtonVisibilityL2 = false;
                _ButtonVisibilityL3 = false;
            }
            if (type_user == (int)Class_user.Level.LEVEL_2)                           // LEVEL FACTORY
            {
                _ButtonVisibilityL2 = true;
                _ButtonVisibilityL3 = false;
            }
            else if (type_user == (int)Class_user.Level.LEVEL_3)                    // LEVEL .....
            {
                _ButtonVisibilityL2 = true;
                _ButtonVisibilityL3 = true;
            }

            return Tuple.Create(_ButtonVisibilityL2, _ButtonVisibilityL3);
        }
    }
}
