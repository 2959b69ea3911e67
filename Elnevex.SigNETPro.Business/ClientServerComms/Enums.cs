namespace Elnevex.SigNETPro.Business.ClientServerComms
{
    /// <summary>
    /// What a Command asks for or answers; sent as its number.
    /// </summary>
    public enum CommandType
    {
        ClientLoginInform,
        IsNameExists,
        Entities,
        EntityLoadComplete,
        Panel,
        Client,
        ServiceCompany,
        PanelType,
        AddEntity,
        AddedEntity,
        UpdateEntity,
        UpdatedEntity,
        MoveEntity,
        DeleteEntity,
        DeleteEntityNoReply,
        DeletedEntity,
        AddUser,
        AddedUser,
        UpdateUser,
        UpdatedUser,
        DeleteUser,
        DeletedUser,
        LoadUsers,
        LogEntry,
        EndLogQuery,
        AdjustTimeSync,
        AdjustedTimeSync,
        Installation,
        SaveInstallation,
        SaveNewInstallation,
        SaveNewInstallationByInstallationID,
        MergeConfig,
        RevertConfig,
        ConfigHistory,
        ConfigHistoryTop20,
        ViewChanges,
        ViewChangesAdvanced,
        HistoricChange,
        DownloadConfiguration,
        UploadConfiguration,
        ExportAllConfigs,
        ConfigExportComplete,
        ResetSerialNumber
    }

    /// <summary>
    /// Panel types; the numbers are the Uids of the PanelType table.
    /// </summary>
    public enum SigNETPanelType
    {
        PANEL_4000 = 2,
        PANEL_4200,
        PANEL_4300,
        PANEL_200,
        PANEL_220,
        PANEL_300
    }

    /// <summary>
    /// How a panel is reached.
    /// </summary>
    public enum MediumType
    {
        None,
        Ethernet,
        ModemPhone1,
        ModemPhone2
    }

    public enum PanelVerificationResult
    {
        SerialNumbersMatch = 0
    }

    public enum ConfigType
    {
        RuntimeConfig = 2
    }

    /// <summary>
    /// Result of a configuration transfer as ps_complete reports it to the panel.
    /// </summary>
    public enum TypeProgramStatus
    {
        ConfigOk = 0,
        ConfigFailed = 3
    }

    /// <summary>
    /// Codes of unexpected errors, logged as the entry's level.
    /// </summary>
    public enum LogCode
    {
        UI_Unexpected_Error = 1,
        TCP_Unexpected_Error = 2
    }
}
