/*
 * Works out which license tier applies to the running process and what row limit follows from it.
 * The parameterless FHLicense4 constructor reads stored license parameters through
 * LicenseParameters. If an Execute.key file lies in the start-up folder, it instead checks that
 * file's decrypted content against the current user-domain key. The key constructor parses a given
 * key directly, where Parse checks layout and checksums and NamensVergleich takes validity and
 * creation dates from the key and compares them with today's UTC date, the first-start date (FSD)
 * kept in the user registry, and the build date. LicenseParameters loads a typed name/value
 * dictionary from an encrypted registry value, chooses between the machine and user copies by
 * their DTCreate entry, and writes it back bound to a UniqueKey. LimitRowsTo turns the resulting
 * type and flags into a row count or -1.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace TelveRio.Core.License
{
    public class FHLicense4
    {
        /// <summary>
        /// Static, so every instance shares it; the message paths below check it and clear it, so
        /// after the first license message later checks in the same process stay silent.
        /// </summary>
        public static bool ShowInvalidMessage = true;

        /// <summary>
        /// Freeware is the fallback tier: Init sets it, and Parse returns it whenever a key fails a
        /// check.
        /// </summary>
        public enum LicenseType { Freeware, Test, Classic, RuntimeDesigner, Server, Cloud };

        /// <summary>
        /// Filled by LimitRowsTo with the resource text that explains the limit it returned; each
        /// call clears it first.
        /// </summary>
        public string LimitDescription = string.Empty;
        public string LicenseFor = string.Empty;

        string mstrAccountID = string.Empty;
        string mstrActivationID = string.Empty;
        /// <summary>
        /// Set from the stored ValidTill parameter, from the Execute.key date, or from the dates
        /// decoded in NamensVergleich; the batch branch of Type also moves it to one day from now.
        /// </summary>
        DateTime mdtValidTill;
        DateTime mdtCreateDT = DateTime.Now;
        /// <summary>
        /// 1 by default, -1 for keys with type code S0, and 0 right after ApplyKey resets it.
        /// </summary>
        int mlngCount = 1;
        /// <summary>
        /// Replaced by Init with the value from the registry; it keeps this initial value only when
        /// the registry access throws.
        /// </summary>
        DateTime mdtFSD = DateTime.Now;
        /// <summary>
        /// This initializer is overwritten by Init, which both constructors call first.
        /// </summary>
        LicenseType mLicenseType = LicenseType.RuntimeDesigner;
        bool mboolCanUseBatch;
        bool mboolCompanyLicense;

        /// <summary>
        /// Set only when a stored key parses to a tier other than Freeware; Hash is computed from
        /// it.
        /// </summary>
        private string mLicenseKey = string.Empty;
        /// <summary>
        /// Reads whatever license is stored or given by Execute.key, so the result depends on
        /// registry state and files next to the executable.
        /// </summary>
        public FHLicense4()
        {
            Init();
            ReadLicenses();
        }
        /// <summary>
        /// Parses only the given key and does not call ReadLicenses; Parse and NamensVergleich may
        /// still load Parameter lazily on some paths.
        /// </summary>
        public FHLicense4(string key)
        {
            Init();
            ApplyKey(key);
        }
        public string AccountID
        {
            get { return this.mstrAccountID; }
        }
        public string ActivationID
        {
            get { return this.mstrActivationID; }
        }
        public bool CanUseBatch
        {
            get { return this.mboolCanUseBatch; }
        }
        public bool CompanyLicense
        {
            get { return this.mboolCompanyLicense; }
        }
        public LicenseType Type
        {
            get
            {
                // The getter has side effects: both forced branches set batch and company flags on
                // the instance, so reading Type can change what CanUseBatch and CompanyLicense
                // return later. This first branch applies when the user name differs from the
                // literal and the domain equals the literal.
                if (!Environment.UserName.Equals("devuser", StringComparison.OrdinalIgnoreCase) &&
                    Environment.UserDomainName.Equals("devdomain", StringComparison.OrdinalIgnoreCase))
                {
                    this.mboolCanUseBatch = true;
                    return LicenseType.Classic;
                }
                // For batch runs with the static execution-key flag set, the getter returns
                // Classic and pushes ValidTill to one day from the moment of each read.
                if (Config.BatchCall && RunBatchWithExecutionKey)
                {
                    this.mboolCanUseBatch = true;
                    this.mboolCompanyLicense = true;
                    this.mdtValidTill = DateTime.Now.AddDays(1);
                    return LicenseType.Classic;
                }
                return this.mLicenseType;
            }
        }
        public int LicenseCount
        {
            get { return this.mlngCount; }
        }


        /// <summary>
        /// Resets the tier and count, then loads the first-start date from the user registry,
        /// creating it on first use. Registry errors are only traced, so construction continues
        /// with FSD left at its field default.
        /// </summary>
        public void Init()
        {
            this.mLicenseType = LicenseType.Freeware;
            this.mlngCount = 1;
            try
            {
                FHRegistry rg = new FHRegistry();
                Int64 val = rg.GetUserValueLong("FSD", 0);
                // Zero is the default passed to GetUserValueLong, so it means that no FSD has been
                // stored yet.
                if (val == 0)
                {
                    // Takes the previous UTC day truncated to midnight, so a fresh FSD is always
                    // earlier than the UTC date NamensVergleich compares it with.
                    DateTime dtUTC = DateTime.UtcNow.AddDays(-1);
                    DateTime dtFSD = new DateTime(dtUTC.Year, dtUTC.Month, dtUTC.Day);
                    // ToBinary keeps the DateTime kind in the stored 64-bit value, and FromBinary
                    // below restores it.
                    val = dtFSD.ToBinary();
                    rg.SetUserValue("FSD", val);
                }
                this.mdtFSD = DateTime.FromBinary(val);
            }
            catch (Exception ex)
            {
                FHTrace.Write(ex);
            }
            this.mdtCreateDT = DateTime.Now;
        }
        public DateTime FSD
        {
            get { return this.mdtFSD; }
        }

        public void ReadLicenses()
        {
            // When CheckLHelper fails, nothing is read and the instance keeps the Freeware state
            // Init left.
            if (!Config.CheckLHelper()) return;

            FHTrace.WriteFunctionStart();

            object obj = null;
            string key = string.Empty;
            LicenseType lt = LicenseType.Freeware;

            // The presence of Execute.key decides the path: without it the stored parameters are
            // used; with it only the file counts, and the stored key is ignored.
            string locExecKey = Path.Combine(Config.StartUpPath, "Execute.key");
            if (!File.Exists(locExecKey))
            {
                // ohne Execute.key
                if (this.Parameter.Count > 0)
                {
                    // ID, CID and Key must all be present in that order; a missing one leaves the
                    // tier at Freeware. The Key value is decrypted with the activation ID as
                    // password.
                    obj = this.Parameter.Get("ID");
                    if (obj != null)
                    {
                        this.mstrActivationID = obj.ToString();
                        obj = this.Parameter.Get("CID");
                        if (obj != null)
                        {
                            this.mstrAccountID = obj.ToString();

                            obj = this.Parameter.Get("Key");
                            if (obj != null)
                            {
                                Crypt cr = new Crypt();
                                key = cr.Decrypt(obj.ToString(), this.mstrActivationID, false);

                                // Parse can also change the count and the batch and company flags,
                                // even when it ends up returning Freeware.
                                lt = Parse(key);
                                if (lt != LicenseType.Freeware)
                                {
                                    mLicenseKey = key;
                                    this.mLicenseType = lt;
                                    // The cast needs a DateTime value, which Read1 produces for
                                    // entries written with the date tag; a value of another type
                                    // throws here.
                                    obj = this.Parameter.Get("ValidTill");
                                    if (obj != null)
                                    {
                                        this.mdtValidTill = (DateTime)obj;

                                        // A license whose ValidTill lies before
                                        // Config.AllowUpdatesTill is downgraded to Freeware and
                                        // loses batch use, while AccountID, ActivationID and
                                        // mLicenseKey keep the values read above.
                                        if (Config.AllowUpdatesTill > this.ValidTill)
                                        {
                                            mboolCanUseBatch = false;
                                            this.mLicenseType = LicenseType.Freeware;
                                            FHTrace.Write("License expired!");

                                            Config.WaitForSplashScreen();

                                            string msg = RM.GetString("License_1006");
                                            // The version text combines the literal version with
                                            // the short build date; both it and ValidTill fill the
                                            // placeholders of the resource message.
                                            string ver = string.Format("{0} - {1}", "4.3.8", Config.VersionDate.ToShortDateString());
                                            msg = string.Format(msg, ver, this.ValidTill.ToShortDateString());

                                            // Batch runs print to the console; otherwise a dialog
                                            // appears only for designer calls and only once per
                                            // process.
                                            if (!Config.BatchCall)
                                            {
                                                if (Config.DesignerCall && ShowInvalidMessage)
                                                {
                                                    ShowInvalidMessage = false;

                                                    MessageBox.Show(msg, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                                }
                                            }
                                            else
                                            {
                                                Console.WriteLine(msg);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // mit Execute.key
                if (Config.GetUserDomain().Length == 0)
                {
                    // An empty user domain cannot match any key, so the method reports it and
                    // returns with the tier still Freeware and without the trace end call.
                    string msg = RM.GetString("License_1013");

                    FHTrace.Write(msg);

                    if (!Config.BatchCall)
                    {
                        if (Config.DesignerCall && ShowInvalidMessage)
                        {
                            ShowInvalidMessage = false;

                            MessageBox.Show(msg, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        return;
                    }
                    else
                    {
                        Console.WriteLine(msg);
                        return;
                    }
                }
                else
                {
                    string key32;
                    key32 = string.Empty;
                    // Only the first non-blank line is used, trimmed; later lines are ignored.
                    string[] strAllLines = File.ReadAllLines(locExecKey);
                    for (int i = 0; i < strAllLines.Length; i++)
                    {
                        string str = strAllLines[i];
                        if (str.Trim().Length > 0)
                        {
                            key32 = str.Trim();
                            break;
                        }
                    }

                    Crypt cr = new Crypt();
                    // The decrypted text is expected as four digits of year, two of month, two of
                    // day, and then the user-domain key. An optional "-" suffix is cut off, and
                    // "-RT" marks a runtime-only license.
                    key32 = cr.Decrypt(key32, false);

                    bool boolRuntimeOnly = false;
                    // The decrypted text must be at least eight characters long, or Substring
                    // throws ArgumentOutOfRangeException, which this method does not catch.
                    string strUserDomain = key32.Substring(8);
                    // IndexOf must be greater than zero, so a dash in the first position is kept
                    // as part of the domain key. For "KEY-RT" the domain becomes "KEY" and
                    // runtime-only is set.
                    if (strUserDomain.IndexOf("-") > 0)
                    {
                        if (strUserDomain.Contains("-RT")) boolRuntimeOnly = true;
                        int pos = strUserDomain.IndexOf("-");
                        strUserDomain = strUserDomain.Substring(0, pos);
                    }

                    // Despite their names, calendar holds the year, year holds the month, and day
                    // holds the day, as the DateTime constructor below shows.
                    string calendar = key32.Substring(0, 4);
                    string year = key32.Substring(4, 2);
                    string day = key32.Substring(6, 2);

                    string userDomainKey = Config.GetUserDomainKey();

                    // The key part must equal Config.GetUserDomainKey() exactly, including case.
                    if (strUserDomain == userDomainKey)
                    {
                        // Name, Domain innerhalb des Gültigkeitszeitraumes

                        DateTime dtAllowed = new DateTime(Convert.ToInt32(calendar), Convert.ToInt32(year), Convert.ToInt32(day));
                        // dtAllowed is midnight at the start of the allowed day, so the license
                        // holds only until that moment. Later on that same day, Now is greater and
                        // the expired branch runs.
                        if (DateTime.Now <= dtAllowed)
                        {
                            if (boolRuntimeOnly)
                                this.mLicenseType = LicenseType.RuntimeDesigner;
                            else
                                this.mLicenseType = LicenseType.Classic;

                            this.mdtValidTill = dtAllowed;
                            // This changes ValidTill only in the in-memory parameters; nothing
                            // here writes them to the registry.
                            this.Parameter.Set("ValidTill", dtAllowed);
                            this.mboolCanUseBatch = true;
                            this.mboolCompanyLicense = true;
                            FHTrace.WriteFunctionEnd("License={0}", mLicenseType);
                            return;
                        }
                        else
                        {
                            // Zeitraum beendet
                            string msg = RM.GetString("License_1014");

                            // Expired Execute.key: the message goes to the trace, to a one-time
                            // designer dialog, or to the console for batch runs, and the tier
                            // stays Freeware.
                            FHTrace.Write(msg);

                            if (!Config.BatchCall)
                            {
                                if (Config.DesignerCall && ShowInvalidMessage)
                                {
                                    ShowInvalidMessage = false;

                                    MessageBox.Show(msg, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                                return;
                            }
                            else
                            {
                                Console.WriteLine(msg);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // falsche Berechtigung
                        string msg = RM.GetString("License_1012");

                        // The Execute.key was made for another user domain; it is reported the
                        // same way as expiry, and the tier stays Freeware.
                        FHTrace.Write(msg);

                        if (!Config.BatchCall)
                        {
                            if (Config.DesignerCall && ShowInvalidMessage)
                            {
                                ShowInvalidMessage = false;

                                MessageBox.Show(msg, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            return;
                        }
                        else
                        {
                            Console.WriteLine(msg);
                            return;
                        }
                    }
                }
            }
            // Only the path without Execute.key reaches this line; every Execute.key branch
            // returns earlier.
            FHTrace.WriteFunctionEnd("License={0}", this.mLicenseType);
        }

        /// <summary>
        /// Adds the character codes of all characters after the first and compares the last decimal
        /// digit of the sum with the first character. Example: "8ABC" sums 65+66+67=198, and '8'
        /// matches, so it returns true; "5ABC" returns false. An empty string throws at strKey[0].
        /// </summary>
        private bool StrPruefsumme(string strKey) // checksumme zu einem 4-Block
        {
            int intSummeNum = 0;
            for (int j = 1; j < strKey.Length; j++)
            {
                intSummeNum = intSummeNum + strKey[j];
            }
            string strerg = intSummeNum.ToString();
            string strsumme = strerg.Substring(strerg.Length - 1);
            string strcodepart = strKey[0].ToString();
            if (strsumme == strcodepart)
                return true; //der 4-Block ist ok
            else
                return false; //der 4-Block ist nicht ok
        }
        /// <summary>
        /// Reads the valid-till and creation dates out of the key and checks them against today's
        /// UTC date, the first-start date and the build date. Any exception while decoding makes it
        /// return false.
        /// </summary>
        private bool NamensVergleich(string Lizenzkey)
        {
            bool bln = false;
            bool boolDomainTest = false;

            if (Lizenzkey.StartsWith("TEST")) boolDomainTest = true;

            // These defaults are never used for the checks below, because both dates are
            // overwritten or decoding throws first.
            DateTime dt_Dat = DateTime.Now.AddYears(100);
            DateTime dt_VonDat = DateTime.Now.AddYears(-100);
            // valid is today's UTC date at midnight, so all comparisons below are by whole days.
            DateTime dtUTC = DateTime.UtcNow;
            DateTime valid = new DateTime(dtUTC.Year, dtUTC.Month, dtUTC.Day);
            FHRegistry rg = new FHRegistry();
            try
            {
                // Non-TEST keys store each date digit at a fixed position. The char plus string
                // joins the two characters, so if key[9] is '1' and key[7] is '5', the day becomes
                // 15. The year gets the prefix "20".
                if (!boolDomainTest)
                {
                    //Bis Datum heraussuchen
                    int day = Convert.ToInt32(Lizenzkey[9] + Lizenzkey[7].ToString());
                    int month = Convert.ToInt32(Lizenzkey[21] + Lizenzkey[19].ToString());
                    int year = Convert.ToInt32("20" + Lizenzkey[33] + Lizenzkey[31].ToString());
                    dt_VonDat = new DateTime(year, month, day);
                    this.mdtValidTill = dt_VonDat;
                    //Ab Datum heraussuchen
                    day = Convert.ToInt32(Lizenzkey[15] + Lizenzkey[14].ToString());
                    month = Convert.ToInt32(Lizenzkey[13] + Lizenzkey[27].ToString());
                    year = Convert.ToInt32("20" + Lizenzkey[26] + Lizenzkey[25].ToString());
                    dt_Dat = new DateTime(year, month, day);
                    this.mdtCreateDT = dt_Dat;
                }
                else
                {
                    // TEST keys have the form TEST:y-m-d:y-m-d. The first date is the creation
                    // date and the second is the valid-till date; CreateDT is not updated on this
                    // path.
                    char[] cSep1 = new char[] { ':' };
                    char[] cSep2 = new char[] { '-' };
                    string[] temp = Lizenzkey.Split(cSep1);
                    string[] buffer = temp[1].Split(cSep2);

                    dt_Dat = new DateTime(Convert.ToInt32(buffer[0]), Convert.ToInt32(buffer[1]), Convert.ToInt32(buffer[2]));

                    buffer = temp[2].Split(cSep2);
                    dt_VonDat = new DateTime(Convert.ToInt32(buffer[0]), Convert.ToInt32(buffer[1]), Convert.ToInt32(buffer[2]));
                    this.mdtValidTill = dt_VonDat;
                }

                // Keys starting with N return true once their dates decode, so they skip every
                // check below. The dates are still stored in ValidTill and CreateDT.
                if (Lizenzkey.StartsWith("N"))
                {
                    return true; // just for developing
                }

                // Expired means the valid-till date is before today, so the key still passes on
                // its last day.
                if (dt_VonDat < valid)
                {
                    // Lizenz expired
                    return false;
                }
                else
                {
                    // time valid
                    if (valid < dt_Dat.AddDays(-1)
                     || Config.VersionDate > valid)
                    {
                        // System date not GMT or FH-Eval-Update date
                        try
                        {
                            // Reached when today is more than one day before the key's creation
                            // date, or the build date is after today. The stored parameters are
                            // replaced with empty-GUID values and persisted, so later starts find
                            // no usable key.
                            this.Parameter.WriteParameterWithInvalidValues();
                        }
                        catch (Exception ex2)
                        {
                            FHTrace.Write(ex2);
                        }

                        string msg = RM.GetString("License_1001");
                        // The flag is cleared even when the dialog was suppressed, so other
                        // message paths stay silent afterwards.
                        if (FHLicense4.ShowInvalidMessage)
                            MessageBox.Show(msg, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        FHLicense4.ShowInvalidMessage = false;
                        return false;
                    }

                    // A first-start date after today is rejected, because the FSD stored by Init
                    // lies in the past.
                    if (this.FSD > valid)
                    {
                        // FSD lies in future
                        return false;
                    }

                    // Rejects keys whose valid-till date lies before the recorded first start.
                    if (this.FSD > dt_VonDat)
                    {
                        // Lizenz not valid
                        return false;
                    }

                    bln = true;
                }
            }
            catch (Exception ex)
            {
                // Decoding errors such as a short key, non-digit characters or an impossible date
                // end here as false.
                bln = false;
                FHTrace.Write(ex);
            }
            return bln;
        }
        //Lizenz-Infos
        private LicenseType Parse(string Lizenzkey)
        {
            // Returns Freeware for a null key, for failed layout or checksum checks, and when
            // CheckLHelper fails. On success it also sets the count and flags for the tier it
            // returns.
            LicenseType lt = LicenseType.Freeware;

            if (Config.CheckLHelper())
            {
                bool boolDomainTest = false;

                if (Lizenzkey != null && Lizenzkey.StartsWith("TEST")) boolDomainTest = true;

                if (Lizenzkey == null) return lt;

                // Normalizes the key to upper case with no spaces, so the checks below do not
                // depend on how it was typed.
                Lizenzkey = Lizenzkey.Trim().ToUpper().Replace(" ", "");
                if (!boolDomainTest)
                {
                    // A non-TEST key must be 35 characters in six five-character groups separated
                    // by dashes at positions 5, 11, 17, 23 and 29.
                    if (Lizenzkey.Length != 35
                        || Lizenzkey[5] != '-'
                        || Lizenzkey[11] != '-'
                        || Lizenzkey[17] != '-'
                        || Lizenzkey[23] != '-'
                        || Lizenzkey[29] != '-')
                        return lt;

                    char[] seperators = new Char[] { '-' };
                    string[] res_key = Lizenzkey.Split(seperators);

                    //Error-Check
                    string tmp_stored_crcs = string.Empty;
                    int crc = 0;
                    // The checked text is the first three groups whole plus the first four
                    // characters of the last three groups, 27 characters in all.
                    tmp_stored_crcs = res_key[0] + res_key[1] + res_key[2] + res_key[3].Substring(0, 4) + res_key[4].Substring(0, 4) + res_key[5].Substring(0, 4);
                    for (int i = 0; i < tmp_stored_crcs.Length; i++)
                    {
                        // Each character c at index i adds c*(i+1)+i. With 10000 added and the
                        // first two digits dropped, a total of 1234 becomes "11234" and then
                        // "234". Those three digits must equal the fifth characters of groups
                        // four, five and six.
                        crc += (((tmp_stored_crcs[i] * i) + tmp_stored_crcs[i]) + i);
                    }
                    crc = crc + 10000;
                    string str_crc = crc.ToString("0").Substring(2);
                    tmp_stored_crcs = res_key[3][4].ToString() + res_key[4][4].ToString() + res_key[5][4].ToString();

                    // Groups two and three are checked with all five characters, and groups four
                    // to six with only their first four, because their fifth character holds the
                    // checksum digit above.
                    if ((str_crc != tmp_stored_crcs) ||
                        (!StrPruefsumme(res_key[1])) ||
                        (!StrPruefsumme(res_key[2])) ||
                        (!StrPruefsumme(res_key[3].Substring(0, 4))) ||
                        (!StrPruefsumme(res_key[4].Substring(0, 4))) ||
                        (!StrPruefsumme(res_key[5].Substring(0, 4))))
                        return lt;
                }

                // Resets the count and flags before the tier is chosen, so values from an earlier
                // Parse call don't carry over.
                this.mlngCount = 1;
                this.mboolCanUseBatch = false;
                this.mboolCompanyLicense = false;

                // The first character picks the family: N and T also need NamensVergleich, O skips
                // the date checks, C is Cloud, and any other letter that passed the checks becomes
                // Classic.
                switch (Lizenzkey[0])
                {
                    case 'N':
                        if (!NamensVergleich(Lizenzkey))
                            return lt;

                        // Characters 2 and 3 hold the type code; an unknown code leaves the result
                        // at Freeware with the flags reset above.
                        string typePart = Lizenzkey.Substring(2, 2);
                        switch (typePart)
                        {
                            case "D0":
                                lt = LicenseType.Classic;
                                this.mboolCanUseBatch = false;
                                break;
                            case "DB":
                                lt = LicenseType.Classic;
                                this.mboolCanUseBatch = true;
                                break;
                            case "S0":
                                lt = LicenseType.Classic;
                                this.mlngCount = -1;
                                this.mboolCanUseBatch = true;
                                this.mboolCompanyLicense = true;
                                break;
                            case "R0":
                                lt = LicenseType.RuntimeDesigner;
                                this.mboolCanUseBatch = true;
                                // For R0 keys, the digit 9 in position 4 marks a company license.
                                if (Lizenzkey[4] == '9')
                                    this.mboolCompanyLicense = true;
                                break;
                        }
                        break;
                    case 'T':
                        // ValidTill is midnight of the last valid day, so this comparison with Now
                        // fails later on that day, even though NamensVergleich still accepted the
                        // key.
                        if (NamensVergleich(Lizenzkey)
                            && this.ValidTill >= DateTime.Now)
                        {
                            lt = LicenseType.Test;
                            this.mboolCanUseBatch = true;
                            break;
                        }
                        else
                        {
                            // The failure message appears only once and never at runtime start.
                            // Outside the designer it goes to the console; in the designer a
                            // dialog appears and the stored parameters are overwritten with
                            // empty-GUID values.
                            if (FHLicense4.ShowInvalidMessage)
                            {
                                FHLicense4.ShowInvalidMessage = false;
                                if (!Config.RuntimeStart)
                                {
                                    string msg = RM.GetString("License_1003");
                                    string str = string.Format(msg, this.ValidTill.ToShortDateString());

                                    if (!Config.DesignerCall)
                                        Console.WriteLine(str);
                                    else
                                    {
                                        MessageBox.Show(str, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                        try
                                        {
                                            this.Parameter.WriteParameterWithInvalidValues();
                                        }
                                        catch (Exception ex2)
                                        {
                                            FHTrace.Write(ex2);
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    case 'O':
                        // O keys use the same type codes as N keys but are not checked against any
                        // dates.
                        typePart = Lizenzkey.Substring(2, 2);
                        if (typePart == "D0")
                        {
                            lt = LicenseType.Classic;
                            this.mboolCanUseBatch = false;
                        }
                        else if (typePart == "DB")
                        {
                            lt = LicenseType.Classic;
                            this.mboolCanUseBatch = true;
                        }
                        else if (typePart == "S0")
                        {
                            lt = LicenseType.Classic;
                            this.mlngCount = -1;
                            this.mboolCanUseBatch = true;
                            this.mboolCompanyLicense = true;
                        }
                        else if (typePart == "R0")
                        {
                            lt = LicenseType.RuntimeDesigner;
                            this.mboolCanUseBatch = true;
                            if (Lizenzkey[4] == '9')
                                this.mboolCompanyLicense = true;
                        }

                        break;
                    case 'C':
                        lt = LicenseType.Cloud;
                        break;
                    default:
                        lt = LicenseType.Classic;
                        break;
                }
            }

            return lt;
        }
        /// <summary>
        /// Sets Freeware and a count of 0, then lets Parse decide. It returns true only for a null
        /// key, and false both after parsing and when CheckLHelper fails; the constructor ignores
        /// the result.
        /// </summary>
        private bool ApplyKey(string key)
        {
            if (Config.CheckLHelper())
            {
                this.mLicenseType = LicenseType.Freeware;
                this.mlngCount = 0;

                if (key != null)
                {
                    this.mLicenseType = Parse(key);
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the number of rows a flow may process, or -1, and leaves the reason in
        /// LimitDescription. It reads Type, so the getter's side effects apply here too.
        /// </summary>
        internal int LimitRowsTo(Flow flow)
        {
            int mlngLimit = 50;
            this.LimitDescription = string.Empty;
            // Without a flow, the default limit of 50 applies.
            if (flow == null)
            {
                this.LimitDescription = string.Format(RM.GetString("License_1005"), mlngLimit.ToString("0"));
                return mlngLimit;
            }

            if (!flow.Runtime)
            {
                // On a server, design-time flows without a company license are capped at 10 rows
                // unless the tier is Test.
                if (Config.IsServer && !this.CompanyLicense
                    && Type != LicenseType.Test)
                {
                    this.LimitDescription = string.Format(RM.GetString("License_1010"), 10);
                    return 10;
                }
                // A batch call without the batch right falls back to 50 rows.
                if (Config.BatchCall && !CanUseBatch)
                {
                    this.LimitDescription = RM.GetString("License_1002");
                    return mlngLimit;
                }
                if (Type == LicenseType.Freeware)
                {
                    // The bundled sample definition returns -1 only when it still has exactly one
                    // test-data reader, one text-file writer and one step.
                    if (flow.FileName.ToLower().EndsWith("first.fhd") || flow.FileName.ToLower().EndsWith("first64.fhd"))
                    {
                        if (flow.DefinitionRead.Adapters.Count == 1
                            && flow.DefinitionWrite.Adapters.Count == 1
                            && flow.Steps.Count == 1
                            && flow.DefinitionRead.Adapter is TelveRio.Core.Adapter.TestDataAdapter
                            && flow.DefinitionWrite.Adapter is TelveRio.Core.Adapter.TextFileAdapter)
                            return -1;
                    }
                    // Freeware keeps 50 rows for loaded definitions, flows with heaters, and
                    // multi-step flows. Only a single-step flow without heaters gets 100000.
                    if (Config.LoadedDefinition)
                    {
                        this.LimitDescription = RM.GetString("License_1008");
                    }
                    else if (flow.Heaters.Count <= 0)
                    {
                        if (flow.Steps.Count > 1)
                        {
                            this.LimitDescription = RM.GetString("License_1011");
                        }
                        else
                        {
                            mlngLimit = 100000;
                            this.LimitDescription = string.Format(RM.GetString("License_1005"), mlngLimit.ToString("0"));
                        }
                    }
                    else
                    {
                        this.LimitDescription = RM.GetString("License_1004");
                    }
                    return mlngLimit;
                }
                else
                    return -1;
            }
            else
            {
                // For runtime flows, only the server case without RuntimeCompany is capped (at
                // 10); every other runtime flow gets -1.
                if (Config.IsServer && !(flow.RuntimeCompany))
                {
                    this.LimitDescription = string.Format(RM.GetString("License_1010"), 10);
                    return 10;
                }
                return -1;
            }
        }

        /// <summary>
        /// Static, so one flag serves every instance; while CheckLHelper fails it is forced to
        /// false on every read and write.
        /// </summary>
        static bool bool_RunBatchWithExecutionKey = false;
        public static bool RunBatchWithExecutionKey
        {
            get
            {
                if (!Config.CheckLHelper())
                    bool_RunBatchWithExecutionKey = false;
                return bool_RunBatchWithExecutionKey;
            }
            set
            {
                if (!Config.CheckLHelper())
                    bool_RunBatchWithExecutionKey = false;
                else
                    bool_RunBatchWithExecutionKey = value;
            }
        }
        /// <summary>
        /// Goes through Type, so it can change CanUseBatch and CompanyLicense as a side effect.
        /// </summary>
        public bool IsFreeware()
        {
            if (this.Type == LicenseType.Freeware)
                return true;
            return false;
        }
        public DateTime ValidTill
        {
            get { return this.mdtValidTill; }
        }
        public DateTime CreateDT
        {
            get { return this.mdtCreateDT; }
        }
        public string Hash
        {
            get
            {
                // MD5 over the ASCII bytes of the stored key, written as 32 uppercase hex digits,
                // two per byte.
                MD5 md5 = MD5.Create();
                byte[] bytes = Encoding.ASCII.GetBytes(this.LicenseKey);
                byte[] hashBytes = md5.ComputeHash(bytes);

                // Convert the byte array to hexadecimal string
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    sb.Append(hashBytes[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }
        private string LicenseKey
        {
            get { return mLicenseKey; }
        }
        /// <summary>
        /// Created on first use of Parameter; creating it reads both registry stores at once.
        /// </summary>
        LicenseParameters mParameter = null;
        public LicenseParameters Parameter
        {
            get
            {
                if (this.mParameter == null)
                    this.mParameter = new LicenseParameters();
                return this.mParameter;
            }
        }
    }

    /// <summary>
    /// Holds license values as a name-to-object dictionary. The constructors load it from an
    /// encrypted registry value, and WriteParameter serializes it back to either the user or the
    /// machine store.
    /// </summary>
    public class LicenseParameters
    {
        /// <summary>
        /// True when the machine store's parameters were chosen in Init, false when the user
        /// store's were.
        /// </summary>
        bool bool_local = true;
        /// <summary>
        /// Set only for the duration of WriteParameterToLocalMachine; it selects the machine store
        /// and machine unique key in WriteParameter.
        /// </summary>
        bool localMachine = false;

        /// <summary>
        /// When empty, FHRegistry keeps its own default key path.
        /// </summary>
        string string_RegKey = string.Empty;
        string string_RegKeyName = "License";
        Dictionary<string, object> htParameter = null;
        public LicenseParameters()
        {
            Init();
        }
        public LicenseParameters(string RegKey)
        {
            this.string_RegKey = RegKey;
            Init();
        }

        /// <summary>
        /// Removes only the user copy of the value; the machine copy and the in-memory dictionary
        /// stay as they are.
        /// </summary>
        public void DeleteAll()
        {
            FHRegistry rg = new FHRegistry();
            if (string_RegKey.Length > 0)
                rg.RegKey = string_RegKey;
            rg.DeleteUserValue(string_RegKeyName);
        }
        /// <summary>
        /// Parses the entry that starts at intstart and ends at the next "#+#" or at the end of the
        /// text, adds it to the dictionary, and returns the index just past the delimiter. For the
        /// last entry that index is past the text's length, which ends the loop in
        /// loadFromRegistry.
        /// </summary>
        private int Read1(int intstart, string strSRow)
        {
            FHTrace.WriteFunctionStart("aktpos={0}", intstart);
            int aktpos = intstart;
            int endpos = strSRow.IndexOf("#+#", intstart);
            if(endpos < 0)
                endpos = strSRow.Length;

            int nextstart = endpos + "#+#".Length;
            string strWorkRow = strSRow.Substring(aktpos, endpos - intstart);
            string[] xxInfos = new String[] {":1=", ":2=", ":3=", ":4="};
            bool boolOk = false;
            string strKey = string.Empty;
            object obj = null;

            // The type tags are tried in a fixed order, and the first one found after position 0
            // wins. "Name:1=a:4=b" becomes the string "a:4=b". An entry with no tag, or with an
            // empty name, adds nothing.
            foreach (String str in xxInfos)
            {
                int pos = strWorkRow.IndexOf(str);
                if (pos > 0)
                {
                    strKey = strWorkRow.Substring(0, pos);
                    String tempvalue = strWorkRow.Substring(pos + str.Length);
                    switch (str)
                    {
                        case ":1=": // string
                            boolOk = true;
                            obj = tempvalue;
                            break;
                        case ":2=": // date
                            boolOk = true;
                            // Dates are read by fixed offsets from the "yyyy-MM-dd HH:mm:ss" text
                            // WriteParameter produces; a shorter value throws.
                            int year = Convert.ToInt32(tempvalue.Substring(0, 4));
                            int month = Convert.ToInt32(tempvalue.Substring(5, 2));
                            int day = Convert.ToInt32(tempvalue.Substring(8, 2));
                            int hour = Convert.ToInt32(tempvalue.Substring(11, 2));
                            int minute = Convert.ToInt32(tempvalue.Substring(14, 2));
                            int second = Convert.ToInt32(tempvalue.Substring(17, 2));
                            obj = new DateTime(year, month, day, hour, minute, second);
                            break;
                        case ":3=": // bool
                            boolOk = true;
                            // Only "1" means true; any other text becomes false.
                            if (tempvalue == "1")
                                obj = true;
                            else
                                obj = false;
                            break;
                        case ":4=": // int
                            boolOk = true;
                            obj = Convert.ToInt32(tempvalue);
                            break;
                        default:
                            boolOk = false;
                            break;
                    }
                    break;
                }
            }

            if (boolOk)
            {
                // Add throws ArgumentException if the same name appears twice in one stored value.
                this.puthashInParameter().Add(strKey, obj);
            }

            FHTrace.WriteFunctionEnd("return={0}", nextstart);
            return nextstart;
        }
        internal bool UserParameter
        {
            get { return !this.bool_local; }
        }
        internal bool LocalParameter
        {
            get { return this.bool_local; }
        }

        /// <summary>
        /// Loads the machine copy first and then the user copy. The one with the later DTCreate
        /// wins, and ties go to the machine copy. An empty store counts as 1900, while a non-empty
        /// one without DTCreate counts as 1990, so the latter still beats an empty store.
        /// </summary>
        void Init()
        {
            DateTime dt_LM = new DateTime(1990, 1, 1);
            DateTime dt = new DateTime(1990, 1, 1);

            Dictionary<string, object> ht_LM = null;
            Dictionary<string, object> ht = null;

            object obj;

            loadFromRegistry(true);
            // loadFromRegistry replaces htParameter on every call, so this reference keeps the
            // machine dictionary alive after the user load below.
            ht_LM = puthashInParameter();
            if (ht_LM.Count == 0)
                dt_LM = new DateTime(1900, 1, 1);
            else
            {
                obj = this.Get("DTCreate");
                if (obj != null && obj is DateTime)
                    dt_LM = (DateTime)obj;
            }

            // check user parameters
            loadFromRegistry(false);
            ht = puthashInParameter();
            if (ht.Count == 0)
                dt = new DateTime(1900, 1, 1);
            else
            {
                obj = this.Get("DTCreate");
                if (obj != null && obj is DateTime)
                    dt = (DateTime)obj;
            }

            if (dt > dt_LM)
            {
                // Userparameters has a higher priority than LocalMachine
                this.htParameter = ht;
                this.bool_local = false;
            }
            else
            {
                // LocalMachine has a higher priority than userparameters
                this.htParameter = ht_LM;
                this.bool_local = true;
            }
        }
        /// <summary>
        /// Always starts from an empty dictionary. It keeps the decoded entries only when their
        /// UniqueKey equals the key ServiceCaller returns now for the same store; otherwise the
        /// dictionary is emptied again.
        /// </summary>
        void loadFromRegistry(bool LocalMachine)
        {
            FHTrace.WriteFunctionStart("LocalMachine={0}", LocalMachine);
            htParameter = new Dictionary<string, object>();
            FHRegistry rg = new FHRegistry();
            if (string_RegKey.Length > 0)
                rg.RegKey = string_RegKey;

            object obj = null;

            if (LocalMachine)
                obj = rg.GetValue(string_RegKeyName, null);
            else
                obj = rg.GetUserValue(string_RegKeyName, null);

            // Only a byte array is accepted; its UTF-8 text is decrypted with the same fixed
            // password WriteParameter encrypts with.
            if (obj != null && obj.GetType() == typeof(byte[]))
            {
                Crypt cr = new Crypt();
                string decrypt = cr.Decrypt(Encoding.UTF8.GetString((byte[])obj), "ENCRYPTION_KEY_PLACEHOLDER", false);

                if (decrypt != null && decrypt.Length > 0)
                {
                    int pos;
                    // Read1 always returns at least three past its start, so this loop ends.
                    for (pos = 0; pos < decrypt.Length; )
                    {
                        pos = Read1(pos, decrypt);
                    }

                    if (puthashInParameter().ContainsKey("UniqueKey"))
                    {
                        object obj22 = this.Get("UniqueKey");
                        if (obj22 != null)
                        {
                            string strUniqueKey;
                            string str2 = obj22.ToString();
                            TelveRio.Online.ServiceCaller sc = new TelveRio.Online.ServiceCaller();
                            if (LocalMachine)
                            {
                                strUniqueKey = sc.GetUniqueKeyForLocalMachine();
                            }
                            else
                            {
                                strUniqueKey = sc.GetUniqueKey();
                            }
                            if (strUniqueKey != str2)
                            {
                                FHTrace.Write("{0} != {1}", strUniqueKey, str2);
                                htParameter = new Dictionary<string, object>();
                            }
                        }
                        else
                        {
                            FHTrace.Write("UniqueKey == null");
                            htParameter = new Dictionary<string, object>();
                        }
                    }
                    else
                    {
                        FHTrace.Write("UniqueKey not available");
                        htParameter = new Dictionary<string, object>();
                    }
                }
            }
            else
            {
                FHTrace.Write("no license information available!");
            }
            FHTrace.WriteFunctionEnd("LocalMachine={0}", LocalMachine);
        }

        /// <summary>
        /// Switches WriteParameter to the machine store and machine unique key, then switches back
        /// for later calls.
        /// </summary>
        public void WriteParameterToLocalMachine()
        {
            localMachine = true;

            WriteParameter();

            localMachine = false;
        }
        /// <summary>
        /// Serializes each non-null entry as name, type tag and value, joined with "#+#". Example:
        /// an int entry Count=3 becomes "Count:4=3", and true becomes ":3=1".
        /// </summary>
        public void WriteParameter()
        {
            FHTrace.WriteFunctionStart();

            string s = string.Empty;

            // UniqueKey is replaced with the current one for the target store, so loadFromRegistry
            // on the same store accepts the data on the next read. It is added directly because
            // Set refuses that name.
            if (puthashInParameter().ContainsKey("UniqueKey"))
                puthashInParameter().Remove("UniqueKey");

            TelveRio.Online.ServiceCaller sc = new TelveRio.Online.ServiceCaller();
            if (!localMachine)
                puthashInParameter().Add("UniqueKey", sc.GetUniqueKey());
            else
                puthashInParameter().Add("UniqueKey", sc.GetUniqueKeyForLocalMachine());

            foreach (KeyValuePair<string, object> set in puthashInParameter())
            {
                if (set.Value != null
                    && set.Value != DBNull.Value)
                {
                    // String values are written unescaped, so a value containing "#+#" would be
                    // split into separate entries when read back.
                    if (s.Length > 0)
                        s += "#+#";
                    s += set.Key.ToString();

                    if (set.Value is string)
                    {
                        s += ":1=";
                        s += set.Value.ToString();
                    }
                    else if (set.Value is DateTime)
                    {
                        s += ":2=";
                        DateTime d = (DateTime)set.Value;
                        // Dates lose their milliseconds and their kind, because only this text
                        // survives the round trip through Read1.
                        s += d.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    else if (set.Value is bool)
                    {
                        s += ":3=";
                        if ((bool)set.Value) s += 1.ToString();
                        else s += 0.ToString();
                    }
                    else if (set.Value is int)
                    {
                        s += ":4=";
                        int it = (int)set.Value;
                        s += it.ToString("0");
                    }
                    else
                    {
                        FHTrace.Write("Datatype not supported!");
                        // An unsupported type throws before anything is encrypted or written, so
                        // the registry value stays unchanged.
                        throw new Exception("WriteParameter(), Datatype not supported!");
                    }
                }
            }
            Crypt cr = new Crypt();
            FHRegistry rg = new FHRegistry();
            // The encrypted text is stored as UTF-8 bytes, because loadFromRegistry only accepts a
            // byte array.
            string CompleteString = cr.Encrypt(s, "ENCRYPTION_KEY_PLACEHOLDER", false);
            if (!localMachine)
                rg.SetUserValue(this.string_RegKeyName, Encoding.UTF8.GetBytes(CompleteString));
            else
                rg.SetValue(this.string_RegKeyName, Encoding.UTF8.GetBytes(CompleteString));

            FHTrace.WriteFunctionEnd();
        }
        public void WriteParameterWithInvalidValues()
        {
            // Clearing first drops every other entry, including DTCreate and ValidTill, before the
            // empty-GUID values are persisted.
            this.puthashInParameter().Clear();
            this.Set("ID", Guid.Empty.ToString());
            this.Set("CID", Guid.Empty.ToString());
            this.Set("Name", "TEST");
            this.Set("Key", Guid.Empty.ToString());
            this.WriteParameter();
        }

        public void Set(string name, object value)
        {
            // The public overload always applies the UniqueKey guard.
            Set(name, value, true);
        }
        void Set(string name, object value, bool bWithException)
        {
            // The name is compared in lower case, so any spelling of UniqueKey is refused; this
            // keeps WriteParameter the only place that sets it.
            if (bWithException && name.ToLower() == "uniquekey")
                throw new Exception("UniqueKey als Parameter nicht erlaubt!");
            if (puthashInParameter().ContainsKey(name))
            {
                puthashInParameter()[name] = value;
            }
            else
            {
                puthashInParameter().Add(name, value);
            }
        }
        public object Get(string name)
        {
            // Returns null both for a missing name and for a name stored with a null value.
            if (!puthashInParameter().ContainsKey(name))
                return null;
            return puthashInParameter()[name];
        }

        //Parameter
        Dictionary<string, object> puthashInParameter()
        {
            // Creates the dictionary lazily, so Get, Set and Count work even before any load has
            // run.
            if (htParameter == null)
                htParameter = new Dictionary<string, object>();
            return htParameter;
        }
        public int Count
        {
            get { return puthashInParameter().Count; }
        }
    }
}
