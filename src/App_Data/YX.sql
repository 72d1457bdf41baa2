-- 会员与在线消息两张表（SQL Server）
CREATE TABLE YX_UserInfo (
    YX_UserID int IDENTITY(1,1) PRIMARY KEY,
    YX_User nvarchar(50) NOT NULL
);
CREATE TABLE Yx_Messages (
    Yx_ID int IDENTITY(1,1) PRIMARY KEY,
    Yx_UserName nvarchar(50),
    Yx_SendID int,
    Yx_Title nvarchar(200),
    Yx_Content nvarchar(max),
    Yx_Time datetime NOT NULL DEFAULT getdate(),
    Yx_Hf int NOT NULL DEFAULT 0,
    Yx_Back nvarchar(max)
);
