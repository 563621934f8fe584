using RenteZo;
using GarveRen.Delete;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarveRen
{
    /// <summary>
    /// Imports a packet folder (SYNCEXPINFO, CODECURSOR, RKACCGID and the exported tables) into the
    /// company and year of objGlobal.
    /// </summary>
    public partial class Sync_ImportHandler
    {
        List<ChildParentRelationTable> listOfChildParentRelation;
        List<string> listOfDbf_NewRecordAdded = new List<string>();
        List<string> listOfDbfNameForM41Special = new List<string>();
        List<string> listOfInvoiceNoM45 = new List<string>();
        List<string> listOfDBFToProcess_DeskSync = new List<string>();
        List<string> codeList = new List<string>();
        List<RKSYS17> listOfS17_SC;
        DataTable dt_MainImportFile;
        bool Is41Mismatch;

        public Sync_ImportHandler(Parameters objParameters, GlobalDataHolder objGlobal)
        {
            this.objParameters = objParameters;
            this.objGlobal = objGlobal;
            objGlobal.dbHandler_Import = new DbHandler(objParameters.ImportLocation);
            dsDataToImport = new DataSet();
            listOfRecordCount = new List<RecordCountHolder>();
            dt_RKACCGID = objGlobal.dbHandler_Company.GetDataTable("SELECT * FROM RKACCGID WHERE 1=2");
            dt_RKACCGID.TableName = "RKACCGID";

            ReadPacketInfo();
        }

        /// <summary>
        /// SYNCEXPINFO rows (FIELD01 key, FIELD02 value) into objParameters.
        /// </summary>
        void ReadPacketInfo()
        {
            Dictionary<string, string> info = objGlobal.dbHandler_Import.GetDataTable("SELECT * FROM SYNCEXPINFO").AsEnumerable()
                .GroupBy(r => r["FIELD01"].ConvertToString().Trim())
                .ToDictionary(g => g.Key, g => g.First()["FIELD02"].ConvertToString().Trim());
            Func<string, string> value = key => info.ContainsKey(key) ? info[key] : "";

            objParameters.DBFName = value("SYNCDBF").Split(',')[0];
            objParameters.CodeFieldName = objGlobal.listOfDSYNC02.Where(i => i.SY2F03 == objParameters.DBFName).Select(i => i.SY2F04.Trim()).FirstOrDefault();
            objParameters.listOfExportedDBFName = value("FILESADD").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(i => i.Trim().ToUpper()).ToList();
            switch (value("SYNCTYPE"))
            {
                case "M": objParameters.SyncType = SyncType.Master; break;
                case "T": objParameters.SyncType = SyncType.Transaction; break;
                case "R": objParameters.SyncType = SyncType.AddressBook; break;
                case "P": objParameters.SyncType = SyncType.Process; break;
                case "C": objParameters.SyncType = SyncType.Configuration; break;
            }
            Action action;
            if (Enum.TryParse(value("SYNCACT"), out action))
                objParameters.Action = action;
            objParameters.ZoomingAction = objParameters.Action;
            objParameters.EntryType = value("ENTTYPE");
            objParameters.Guid_of_Exported_Entity = value("SYNCGUID");
            objParameters.Code_of_Exported_Entity = value("SYNCCODE");
            objParameters.SubVoucherType = value("SUBVOUTYPE");
            objParameters.Guid_of_ChildVoucher = value("SY_CGUID");
            objParameters.ExtraPacketInfo = value("SYNCPKT");
            objParameters.ExtraInformation = value("B2BINFO");
            objGlobal.objGlobalSetupData.IsMasterOpening = value("MASTOPEN") == "Y";
        }

        /// <summary>
        /// Runs the import: reads the packet, maps its codes to this company's codes (by GUID, else
        /// new codes), replaces an edited entity, appends the rows and replaces the codes in them,
        /// then keeps the zooming record. Returns the code of the entity in this company.
        /// </summary>
        public string Import()
        {
            if (objParameters.Action == Action.D)
                return Delete_Entity();
            objCommonHandler = new Sync_CommonHandler(SynchronizationType.Import, objGlobal, objParameters.listOfExportedDBFName);
            ReadExportedDBFToDataset();
            if (!dsDataToImport.Tables.Contains("RKACCGID"))
                dsDataToImport.Tables.Add(dt_RKACCGID.Clone());
            foreach (string dbfName in new[] { "RKACCM45", "RKACCM41" })
                if (!dsDataToImport.Tables.Contains(dbfName))
                    dsDataToImport.Tables.Add(dbfName);

            dt_MainImportFile = dsDataToImport.Tables.Contains(objParameters.DBFName) ? dsDataToImport.Tables[objParameters.DBFName] : new DataTable();
            SetProperties();
            FillListOfChildParentRelationMaster();
            Initialize_S17();
            objCommonHandler.Open_Environment(listOfS17_SC);

            Fill_CodeTable();
            ProcessCodeCursor();
            UpdateCodeTable();
            UpdateCodeTable_M22();
            UpdateCodeTable_M29();
            UpdateCodeTable_M73();
            UpdateCodeTable_M81();
            UpdateCodeTable_T92();
            UpdateCodeTable_RKYRIMG();
            if (dsDataToImport.Tables.Contains("RKACCM48"))
                UpdateCodeTable_M48();
            if (objParameters.SyncType == SyncType.Transaction)
            {
                UpdateCodeTable_T03();
                UpdateCodeTable_T05();
                UpdateCodeTable_T06();
                UpdateCodeTable_N03();
                UpdateCodeTable_N04();
                UpdateCodeTable_N05();
                if (objParameters.EntryType == "HEAP")
                    UpdateCodeTable_T11_HEAP();
                else
                    UpdateCodeTable_T11();
                if (dsDataToImport.Tables.Contains(DBF.UPREAD))
                    UpdateCodeTable_PetrolPump_UPREAD();
                if (dsDataToImport.Tables.Contains(DBF.UTREAD))
                    UpdateCodeTable_PetrolPump_UTREAD();
            }
            if (objGlobal.objGlobalSetupData.IsSerialNoStock_Import)
                Act_Update_T06();
            if (objGlobal.objGlobalSetupData.IsTagIssueReceiptFile_Import)
                Act_Update_N03();
            if (objGlobal.objGlobalSetupData.IsRMEntry_Import)
                Act_Update_N04();
            if (objGlobal.objGlobalSetupData.IsDetEntry_Import)
                Act_Update_N05();

            objParameters.Actual_Code_of_Imported_Entity = objCommonHandler.listChildCodeTable
                .Where(i => i.CH_01 == objParameters.DBFName && i.CH_02 == objParameters.Code_of_Exported_Entity)
                .Select(i => i.CH_03).FirstOrDefault() ?? "";

            Validations();
            Replace_EditedEntity();
            if (objGlobal.objGlobalSetupData.IsMasterOpening)
            {
                if (objGlobal.objGlobalSetupData.IsBillToBill_Import)
                    Act_Delete_T05_Opening();
                if (objGlobal.objGlobalSetupData.IsCostCenter_Import)
                    Act_Delete_T09_Opening();
                if (objGlobal.objGlobalSetupData.IsBatchLocation_Import)
                    Act_T11_Opening();
                Act_M01_Opening();
                Act_M21_Opening();
            }

            AppendDataToDBF_Wrapper();
            ReplaceCode_Wrapper();

            Act_Process_T04();
            if (objGlobal.objGlobalSetupData.IsJobwork_Import)
                Act_Process_T02();
            if (objGlobal.objGlobalSetupData.IsBillToBill_Import)
                Act_Process_T05_New();
            if (objGlobal.objGlobalSetupData.Is_M41 && dsDataToImport.Tables["RKACCM41"].Rows.Count > 0)
                Process_Update_HelpFile();
            Copy_ImageFiles_Of_Userfield();

            new ZoomingHandler(objGlobal, objParameters).AddZoomingRecord();
            return objParameters.Actual_Code_of_Imported_Entity;
        }

        /// <summary>
        /// An entity deleted in the other company (action D) is found here by its GUID and deleted
        /// with the usage checks (one still in use is refused), and its zooming record is kept. One
        /// that never arrived here is passed over.
        /// </summary>
        string Delete_Entity()
        {
            objParameters.Actual_Code_of_Imported_Entity = objParameters.Guid_of_Exported_Entity.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .SelectMany(guid => objGlobal.dbHandler_Company.GetData("SELECT FIELD02 FROM RKACCGID WHERE FIELD03 = ?", guid.Trim()).AsEnumerable())
                .Select(r => r["FIELD02"].ConvertToString().Trim()).FirstOrDefault() ?? "";
            if (objParameters.Actual_Code_of_Imported_Entity == "")
                return "";
            DeleteHandler handler = new DeleteHandler(objParameters, objGlobal);
            if (!handler.Delete(true, true))
                throw new DesktopSynchronizationException(handler.validationError);
            new ZoomingHandler(objGlobal, objParameters).AddZoomingRecord();
            return objParameters.Actual_Code_of_Imported_Entity;
        }

        /// <summary>
        /// The packet's code table (CODECURSOR) is the list of codes to carry over.
        /// </summary>
        void Fill_CodeTable()
        {
            List<CodeTable> list = new List<CodeTable>();
            if (dsDataToImport.Tables.Contains(DBF.CODECURSOR))
            {
                foreach (DataRow dr in dsDataToImport.Tables[DBF.CODECURSOR].Rows)
                {
                    list.Add(new CodeTable
                    {
                        CH_01 = dr[F.CH_01].ConvertToString().Trim(),
                        CH_02 = dr[F.CH_02].ConvertToString().Trim(),
                        CH_03 = "",
                        CH_04 = dr[F.CH_04].ConvertToString().Trim(),
                        CH_05 = dr[F.CH_05].ConvertToString().Trim(),
                        CH_06 = dr[F.CH_06].ConvertToString().Trim(),
                        CH_07 = dr[F.CH_07].ConvertToString().Trim(),
                        CH_08 = dr[F.CH_08].ConvertToString().Trim(),
                        CH_09 = dr[F.CH_09].ConvertToString().Trim(),
                        CH_10 = dr[F.CH_10].ConvertToString().Trim(),
                    });
                }
            }
            objCommonHandler.listChildCodeTable = list;
            objCommonHandler.listCodeTable = list;
            codeList = list.Where(i => i.CH_01 == objParameters.DBFName).Select(i => i.CH_02).ToList();
        }

        /// <summary>
        /// A code this company already has (found by GUID) is kept and marked E; any other gets a
        /// new code of its table's length (SOLMEZA02.SY2F12, else the length of the old code).
        /// </summary>
        void UpdateCodeTable()
        {
            foreach (CodeTable item in objCommonHandler.listChildCodeTable)
            {
                if (!string.IsNullOrWhiteSpace(item.CH_03))
                {
                    item.CH_07 = "E";
                    continue;
                }
                item.CH_07 = "A";
                SOLMEZA02 d02 = objGlobal.listOfDSYNC02.Where(i => i.SY2F03 == item.CH_01).FirstOrDefault();
                string codeField = d02 != null ? d02.SY2F04.Trim() : objGlobal.listOfSYS14.Where(i => i.FIELD01 == item.CH_01).Select(i => i.FIELD07).FirstOrDefault();
                int length = d02 != null && d02.SY2F12 > 0 ? d02.SY2F12 : item.CH_02.Length;
                if (string.IsNullOrWhiteSpace(codeField) || codeField.Contains("+") || length <= 2)
                    item.CH_03 = item.CH_02;
                else
                    item.CH_03 = GenerateNewCode(item.CH_02.JSubstring(0, 2), length, item.CH_01, codeField);
            }
        }

        /// <summary>
        /// The packet's help and external-file codes must exist here, its user fields must match
        /// (RKACCM41), and a new voucher must pass the transaction checks; a voucher they flag
        /// (EI_T4101 false) is refused with their message (EI_T4102).
        /// </summary>
        void Validations()
        {
            PreValidation_M45_M41();
            if (dsDataToImport.Tables["RKACCM41"].Rows.Count > 0)
            {
                Fill_AdditionalColumn_M41();
                Validate_UserField_UserMaster();
                if (Is41Mismatch)
                    throw new DesktopSynchronizationException("User fields of the packet do not match this company's user fields.");
            }
            if (objParameters.SyncType == SyncType.Transaction && objParameters.Action == Action.A)
            {
                PreValidation_TransactionImport();
                DataRow refused = dsDataToImport.Tables[DBF.RKACCT41].AsEnumerable().FirstOrDefault(r => !r["EI_T4101"].ConvertToBoolean());
                if (refused != null)
                    throw new DesktopSynchronizationException(refused["EI_T4102"].ConvertToString());
            }
        }

        /// <summary>
        /// An entity that arrives again (action E) replaces the rows it has here: they are
        /// deleted without the usage checks and the packet's rows are appended in their place.
        /// </summary>
        void Replace_EditedEntity()
        {
            if (objParameters.Action != Action.E || string.IsNullOrWhiteSpace(objParameters.Actual_Code_of_Imported_Entity))
                return;

            CodeTable main = objCommonHandler.listChildCodeTable.First(i => i.CH_01 == objParameters.DBFName && i.CH_02 == objParameters.Code_of_Exported_Entity);
            new DeleteHandler(objParameters, objGlobal).Delete(false, false);
            main.CH_07 = "A";
            foreach (CodeTable item in objCommonHandler.listChildCodeTable.Where(i => i.CH_07 == "E" && i.CH_01 != main.CH_01 && i.CH_02 == main.CH_02))
                item.CH_07 = "A";
        }
    }
}
