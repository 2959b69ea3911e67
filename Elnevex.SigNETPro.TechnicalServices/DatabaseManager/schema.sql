-- Database of the parameter server (DATABASESOURCE type 1). Columns stand in the order the code reads
-- them by position (select *, reader[n]). Identity keys are written the SQLite way the stand-in runs
-- (INTEGER PRIMARY KEY AUTOINCREMENT); on SQL Server they are INT IDENTITY(1,1) PRIMARY KEY.

CREATE TABLE Entity (
    Uid INTEGER PRIMARY KEY AUTOINCREMENT,
    ParentUid INT NOT NULL,
    ID NVARCHAR(255) NOT NULL,
    Description NVARCHAR(255) NOT NULL,
    IconX INT,
    IconY INT,
    IconWidth INT,
    IconHeight INT,
    Type INT NOT NULL,
    Deleted BIT NOT NULL DEFAULT 0,
    Icon NVARCHAR(4000),
    Background NVARCHAR(4000)
);

CREATE TABLE Panel (
    Uid INTEGER PRIMARY KEY AUTOINCREMENT,
    InstallationID INT,
    ClientID INT,
    Type INT,
    FirmwareVersion INT,
    IPAddress NVARCHAR(50),
    Port INT,
    PhoneNumber1 NVARCHAR(50),
    PhoneNumber2 NVARCHAR(50),
    Name NVARCHAR(255),
    Address1 NVARCHAR(255),
    Address2 NVARCHAR(255),
    Address3 NVARCHAR(255),
    Town NVARCHAR(255),
    PostCode NVARCHAR(50),
    Country NVARCHAR(255),
    OnSiteLocation NVARCHAR(255),
    CurrentConfigurationID INT,
    TimeZone INT,
    Notes NVARCHAR(4000),
    LastEventLogEntry DATETIME,
    StartWindow DATETIME,
    EndWindow DATETIME,
    EntityUid INT NOT NULL,
    Password NVARCHAR(50),
    InSyncWithPanel BIT NOT NULL DEFAULT 0,
    TimeSync BIT NOT NULL DEFAULT 0,
    SerialNumber NVARCHAR(50),
    ServiceCompanyID INT
);

CREATE TABLE Client (
    Uid INTEGER PRIMARY KEY AUTOINCREMENT,
    AccountNumber INT,
    Name NVARCHAR(255),
    Address1 NVARCHAR(255),
    Address2 NVARCHAR(255),
    Address3 NVARCHAR(255),
    Town NVARCHAR(255),
    PostCode NVARCHAR(50),
    Country NVARCHAR(255),
    Fax NVARCHAR(50),
    Email NVARCHAR(255),
    ContactName NVARCHAR(255),
    ContactPhoneNumber1 NVARCHAR(50),
    ContactPhoneNumber2 NVARCHAR(50),
    ContactEmail NVARCHAR(255),
    Notes NVARCHAR(4000),
    EntityUid INT NOT NULL
);

CREATE TABLE ServiceCompany (
    Uid INTEGER PRIMARY KEY AUTOINCREMENT,
    CompanyID INT,
    CompanyName NVARCHAR(255),
    Address1 NVARCHAR(255),
    Address2 NVARCHAR(255),
    Address3 NVARCHAR(255),
    Town NVARCHAR(255),
    PostCode NVARCHAR(50),
    Country NVARCHAR(255),
    Phone NVARCHAR(50),
    Fax NVARCHAR(50),
    Email NVARCHAR(255),
    Notes NVARCHAR(4000),
    EntityUid INT NOT NULL,
    CompanyLogo NVARCHAR(4000)
);

CREATE TABLE PanelType (
    Uid INT PRIMARY KEY,
    Name NVARCHAR(50) NOT NULL
);

CREATE TABLE Installations (
    Uid INTEGER PRIMARY KEY AUTOINCREMENT,
    Installation IMAGE,
    Modified DATETIME,
    PanelUid INT NOT NULL,
    ChangeViaPanel INT,
    PanelTime DATETIME
);

CREATE TABLE EngineerActions (
    Uid INTEGER PRIMARY KEY AUTOINCREMENT,
    DiffGram IMAGE,
    OldConfigurationID INT,
    NewConfigurationID INT,
    PanelUid INT NOT NULL,
    DiffTime DATETIME,
    ChangeViaPanel INT,
    PanelTime DATETIME
);

CREATE TABLE [Log] (
    Date DATETIME NOT NULL,
    Type INT NOT NULL,
    [Level] INT NOT NULL,
    Message NVARCHAR(4000),
    UserID INT
);

CREATE TABLE SPCSystem (
    Uid INTEGER PRIMARY KEY AUTOINCREMENT,
    Version NVARCHAR(50)
);

CREATE TABLE [User] (
    Uid INTEGER PRIMARY KEY AUTOINCREMENT,
    UserName NVARCHAR(50) NOT NULL,
    Password NVARCHAR(255) NOT NULL,
    Active BIT NOT NULL,
    Type INT NOT NULL,
    ValidFrom DATETIME,
    ValidTo DATETIME,
    FullName NVARCHAR(255),
    Title NVARCHAR(50),
    Department NVARCHAR(255),
    ContactNo NVARCHAR(50),
    Email NVARCHAR(255),
    Notes NVARCHAR(4000),
    Deleted BIT NOT NULL DEFAULT 0,
    PasswordChangeDate DATETIME
);

-- SigNETPanelType
INSERT INTO PanelType (Uid, Name) VALUES (2, 'PANEL_4000');
INSERT INTO PanelType (Uid, Name) VALUES (3, 'PANEL_4200');
INSERT INTO PanelType (Uid, Name) VALUES (4, 'PANEL_4300');
INSERT INTO PanelType (Uid, Name) VALUES (5, 'PANEL_200');
INSERT INTO PanelType (Uid, Name) VALUES (6, 'PANEL_220');
INSERT INTO PanelType (Uid, Name) VALUES (7, 'PANEL_300');
