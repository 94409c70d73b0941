-- MessageCenter database schema (SQL Server, T-SQL). Batches are separated by GO.
-- Also the --init script of the SQL Server stand-in (stubs/SqlServer).

CREATE TABLE Person (
    Name nvarchar(50) PRIMARY KEY,
    Dept nvarchar(50),
    SeeRegion char(1),          -- 0: own department, 1: everything, 2: named persons
    InSide nvarchar(50)
)
GO

CREATE TABLE MessageList (
    ID int identity(1,1) PRIMARY KEY,
    Type char(1),
    Content nvarchar(4000),
    Send nvarchar(50),
    SendTime datetime DEFAULT getdate(),
    IsPrivate char(1),
    NeedResponse char(1),
    RemindDate varchar(10) NULL,     -- yyyy-MM-dd
    RemindDateEnd varchar(10) NULL,  -- yyyy-MM-dd
    ShowBeforeRemind char(1),
    OpenCrop char(1),
    InsideMsg nvarchar(50)
)
GO

CREATE TABLE MessageAccept (
    ID int,
    Accept nvarchar(50),
    IsRemind varchar(20) DEFAULT '0',
    RemindDate varchar(10),
    RemindDateEnd varchar(10),
    ShowBeforeRemind char(1)
)
GO

CREATE TABLE MessageRead (
    ID int,
    ReNo int NULL,
    Name nvarchar(50)
)
GO

CREATE TABLE ResponseList (
    MsgID int,
    ReNo int,
    Response nvarchar(50),
    ResponseTime datetime DEFAULT getdate(),
    Content nvarchar(4000)
)
GO

INSERT INTO Person (Name, Dept, SeeRegion, InSide) VALUES (N'张三', N'技术部', '1', N'总部');
INSERT INTO Person (Name, Dept, SeeRegion, InSide) VALUES (N'李四', N'技术部', '0', N'总部');
INSERT INTO Person (Name, Dept, SeeRegion, InSide) VALUES (N'王五', N'市场部', '2', N'分部');
INSERT INTO Person (Name, Dept, SeeRegion, InSide) VALUES (N'赵六', N'市场部', '0', N'分部');
GO
