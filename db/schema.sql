-- Tables of the SELVOTEC database, for MariaDB in sql_mode=MSSQL.
-- The SQL Server schemas dbo, selvotec and Fvci are databases of those names.

-- Master lists (SP_GetMasterTables)
CREATE TABLE dbo.master_list (
    list_type VARCHAR(50) NOT NULL,
    code      VARCHAR(50) NOT NULL,
    name      VARCHAR(200) NOT NULL,
    PRIMARY KEY (list_type, code)
);
CREATE TABLE dbo.country_master (
    short_code   VARCHAR(10) PRIMARY KEY,
    country_code VARCHAR(10) NOT NULL,
    country_name VARCHAR(100) NOT NULL
);
CREATE TABLE dbo.country_pan_master (
    short_code   VARCHAR(10) PRIMARY KEY,
    country_code VARCHAR(10) NOT NULL,
    country_name VARCHAR(100) NOT NULL
);
CREATE TABLE dbo.bank_master (
    bank_id   INT PRIMARY KEY,
    bank_name VARCHAR(200) NOT NULL
);
CREATE TABLE dbo.custodian_master (
    custodian_id   INT PRIMARY KEY,
    custodian_name VARCHAR(200) NOT NULL,
    sebi_reg_no    VARCHAR(50)
);
CREATE TABLE dbo.ddp_master (
    ddp_id   INT PRIMARY KEY,
    ddp_name VARCHAR(200) NOT NULL,
    ddp_code VARCHAR(50)
);
CREATE TABLE selvotec."ATS_MSTR_TBL" (
    "AMT_ASM_ID"      INT AUTO_INCREMENT PRIMARY KEY,
    "AMT_DDP_CODE"    INT NOT NULL,
    "AMT_NAME"        VARCHAR(200) NOT NULL,
    "AMT_DESIGNATION" VARCHAR(200),
    "AMT_EMAIL"       VARCHAR(200)
);

-- Accounts, roles and permissions
CREATE TABLE dbo.roles (
    role_id   INT PRIMARY KEY,
    role_code VARCHAR(50) NOT NULL UNIQUE,
    role_name VARCHAR(100)
);
CREATE TABLE dbo.permissions (
    permission_id   INT AUTO_INCREMENT PRIMARY KEY,
    permission_code VARCHAR(100) NOT NULL UNIQUE
);
CREATE TABLE dbo.role_permissions (
    role_id       INT NOT NULL,
    permission_id INT NOT NULL,
    PRIMARY KEY (role_id, permission_id)
);
CREATE TABLE dbo.user_registration (
    ur_id         INT AUTO_INCREMENT PRIMARY KEY,
    email_id      VARCHAR(200) NOT NULL,
    number        VARCHAR(30) NOT NULL,
    user_as       VARCHAR(50),
    entity_name   VARCHAR(200),
    specify_reg   VARCHAR(200),
    lei_reg_no    VARCHAR(100),
    lei_details   VARCHAR(500),
    user_name     VARCHAR(200),
    gc_name       VARCHAR(200),
    gc_reg_no     VARCHAR(100),
    gc_user_name  VARCHAR(200),
    address_1     VARCHAR(200),
    address_2     VARCHAR(200),
    address_3     VARCHAR(200),
    city          VARCHAR(100),
    state         VARCHAR(100),
    pincode       VARCHAR(20),
    country       VARCHAR(100),
    country_code  VARCHAR(10),
    area_code     VARCHAR(10),
    password      VARCHAR(200),
    new_password  VARCHAR(200),
    specify_other VARCHAR(200),
    dob           DATETIME,
    ddp_id        INT,
    is_verified   BIT NOT NULL DEFAULT 0,
    status        VARCHAR(20) NOT NULL DEFAULT 'PENDING',
    decided_by_dp INT,
    created_at    DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);
CREATE TABLE dbo.users (
    user_id            INT AUTO_INCREMENT PRIMARY KEY,
    ur_id              INT,
    email_id           VARCHAR(200) NOT NULL UNIQUE,
    user_nm            VARCHAR(200),
    entity_nm          VARCHAR(200),
    password           VARCHAR(200),
    new_password       VARCHAR(200),
    is_forget_password BIT NOT NULL DEFAULT 0,
    role_id            INT NOT NULL,
    dp_id              INT,
    created_at         DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);
CREATE TABLE dbo.otp (
    otp_id      INT AUTO_INCREMENT PRIMARY KEY,
    ur_id       INT,
    user_id     INT,
    otp_value   VARCHAR(10) NOT NULL,
    module_name VARCHAR(50),
    otp_dt      DATETIME NOT NULL,
    is_used     BIT NOT NULL DEFAULT 0
);
CREATE TABLE dbo.user_sessions (
    session_id VARCHAR(36) PRIMARY KEY,
    user_id    INT NOT NULL,
    token      TEXT NOT NULL,
    expires_at DATETIME NOT NULL,
    is_active  BIT NOT NULL DEFAULT 1,
    created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Every API call (sp_InsertApiLog)
CREATE TABLE dbo.api_log (
    log_id        BIGINT AUTO_INCREMENT PRIMARY KEY,
    user_id       VARCHAR(50),
    request_path  VARCHAR(500),
    http_method   VARCHAR(10),
    query_string  VARCHAR(2000),
    request_body  LONGTEXT,
    response_body LONGTEXT,
    status_code   INT,
    response_time BIGINT,
    logged_at     DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);
