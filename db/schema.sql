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

-- Tables of the application form (api/application, api/pdf form A and annexure).

-- [Fvci] tables read by ApplicationRepository.GetFvciApplicationByIdAsync.
CREATE TABLE Fvci.UserApplication (
    ApplicationId          VARCHAR(50) PRIMARY KEY,
    UserId                 INT NOT NULL,
    FvciRegistrationNumber VARCHAR(100),
    CreatedAt              DATETIME,
    UpdatedAt              DATETIME,
    Status                 VARCHAR(50),
    KEY ix_userapplication_user (UserId)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE Fvci.PersonalDetail (
    Id INT AUTO_INCREMENT PRIMARY KEY, UserId INT NOT NULL, ApplicationId VARCHAR(50) NOT NULL
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE Fvci.AddressDetails (
    Id INT AUTO_INCREMENT PRIMARY KEY, UserId INT NOT NULL, ApplicationId VARCHAR(50) NOT NULL,
    FlatBlockNo VARCHAR(200), BuildingPremisesVillageName VARCHAR(200), RoadStreetLaneName VARCHAR(200),
    TownCityDistrict VARCHAR(200), ZipCode VARCHAR(20), Country VARCHAR(10), PermAddrCountry VARCHAR(10), Nationality VARCHAR(10)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE Fvci.IdentityAndProofDetails (
    Id INT AUTO_INCREMENT PRIMARY KEY, UserId INT NOT NULL, ApplicationId VARCHAR(50) NOT NULL, IsActive BOOLEAN NOT NULL DEFAULT 1
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE Fvci.DematDebitAccountDetail (
    Id INT AUTO_INCREMENT PRIMARY KEY, UserId INT NOT NULL, ApplicationId VARCHAR(50) NOT NULL
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE Fvci.NomineeDetails (
    Id INT AUTO_INCREMENT PRIMARY KEY, UserId INT NOT NULL, ApplicationId VARCHAR(50) NOT NULL, IsActive BOOLEAN NOT NULL DEFAULT 1
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE Fvci.FinalSubmitDocuments (
    Id INT AUTO_INCREMENT PRIMARY KEY, UserId INT NOT NULL, ApplicationId VARCHAR(50) NOT NULL, IsActive BOOLEAN NOT NULL DEFAULT 1
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE Fvci.ApplicationSectionStatus (
    UserId INT NOT NULL, ApplicationId VARCHAR(50) NOT NULL, SectionName VARCHAR(100) NOT NULL, SectionStatus VARCHAR(50),
    PRIMARY KEY (UserId, ApplicationId, SectionName)
) DEFAULT CHARSET=utf8mb4;

-- eKYC section (Upsert_* / Update_*).
CREATE TABLE dbo.AppEkyc (
    ApplicationId VARCHAR(50) PRIMARY KEY,
    Name VARCHAR(300), DateOfIncorporation DATETIME, DateOfCommencement DATETIME, PlaceOfIncorporation VARCHAR(200),
    CountryOfIncorporation VARCHAR(10), CountryCodeOfIncorporation VARCHAR(10), LegalForm VARCHAR(300), LEI VARCHAR(50),
    SameAsAbove BOOLEAN, CommunicationAddress VARCHAR(50), UltimateBeneficialOwner VARCHAR(10), UltimateBeneficialOwnerHolding VARCHAR(50),
    BeneficialOwnership VARCHAR(10), ProofOfIdentity VARCHAR(200), ProofOfAddress VARCHAR(200), "Date" DATETIME,
    TypeOfEntity VARCHAR(20), SelectedCity VARCHAR(100), PoliticallyExposed VARCHAR(10), RelatedToPoliticallyExposed VARCHAR(10)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppTaxResidency (
    Id INT AUTO_INCREMENT PRIMARY KEY, ApplicationId VARCHAR(50) NOT NULL, TrcNo VARCHAR(100), Country VARCHAR(10)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppApplicantOtherName (
    ApplicationId VARCHAR(50) PRIMARY KEY, OtherNameRadio BOOLEAN, OtherNameField VARCHAR(300)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppRegisteredOffice (
    ApplicationId VARCHAR(50) PRIMARY KEY, RegisteredFlatNum VARCHAR(200), RegisteredBuildingName VARCHAR(200),
    RegisteredCountryName VARCHAR(10), RegisteredRoadName VARCHAR(200), RegisteredAreaName VARCHAR(200),
    RegisteredTownName VARCHAR(200), RegisteredZipName VARCHAR(20), RegisteredStateName VARCHAR(200), NotApplicableResidence BOOLEAN
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppForeignOffice (
    ApplicationId VARCHAR(50) PRIMARY KEY, ForeignFlatNum VARCHAR(200), ForeignBuildingName VARCHAR(200),
    ForeignCountryName VARCHAR(10), ForeignRoadName VARCHAR(200), ForeignAreaName VARCHAR(200),
    ForeignTownName VARCHAR(200), ForeignZipName VARCHAR(20), ForeignStateName VARCHAR(200), NotApplicableForeignOffice BOOLEAN
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppOfficeInIndia (
    ApplicationId VARCHAR(50) PRIMARY KEY, OfficeInIndiaRadio BOOLEAN, IndianFlatNum VARCHAR(200), IndianBuildingName VARCHAR(200),
    IndianCountryName VARCHAR(10), IndianRoadName VARCHAR(200), IndianAreaName VARCHAR(200),
    IndianTownName VARCHAR(200), IndianZipName VARCHAR(20), IndianStateName VARCHAR(200), NotApplicableIndOffice BOOLEAN
) DEFAULT CHARSET=utf8mb4;
-- One telephone/fax row per type: registered, office, indianOffice, registeredFax, officeFax, indianOfficeFax.
CREATE TABLE dbo.AppContactInfo (
    ApplicationId VARCHAR(50) NOT NULL, Type VARCHAR(30) NOT NULL, CountryCode VARCHAR(10), AreaCode VARCHAR(20), Number VARCHAR(50),
    PRIMARY KEY (ApplicationId, Type)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppContactDetails (
    ApplicationId VARCHAR(50) PRIMARY KEY, MobileNumber VARCHAR(50), EmailId VARCHAR(200), Website VARCHAR(300)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppInvestmentManager (
    ApplicationId VARCHAR(50) PRIMARY KEY, NameOfEntity VARCHAR(300), TypeOfEntity VARCHAR(100), Country VARCHAR(10),
    TelephoneNumber VARCHAR(50), FaxNumber VARCHAR(50), EmailId VARCHAR(200)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppComplianceOfficerInfo (
    ApplicationId VARCHAR(50) PRIMARY KEY, ComplianceOfficerInfoName VARCHAR(200), ComplianceOfficerInfoJob VARCHAR(200),
    ComplianceOfficerInfoMobile VARCHAR(50), ComplianceOfficerInfoFax VARCHAR(50), ComplianceOfficerInfoEmail VARCHAR(200)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppApplicantType (
    ApplicationId VARCHAR(50) PRIMARY KEY, ApplicantTypeName VARCHAR(200), ApplicantTypeOtherEntity VARCHAR(300)
) DEFAULT CHARSET=utf8mb4;
-- IncomeSource: the selected source numbers joined with commas.
CREATE TABLE dbo.AppIncomeDetails (
    ApplicationId VARCHAR(50) PRIMARY KEY, BusinessCode VARCHAR(10), AnnualIncome VARCHAR(50), AssetLess VARCHAR(50),
    AsOnDate DATETIME, IncomeSource VARCHAR(100)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppManagingOfficial (
    Id INT AUTO_INCREMENT PRIMARY KEY, ApplicationId VARCHAR(50) NOT NULL, GovernmentIdNumber VARCHAR(100), NameAndAddress VARCHAR(500),
    DateOfBirth DATETIME, TaxResidencyJurisdiction VARCHAR(10), Nationality VARCHAR(10), ActingAsGroupDetails VARCHAR(500),
    BoGroupShareholding VARCHAR(50)
) DEFAULT CHARSET=utf8mb4;

-- Registration section.
CREATE TABLE dbo.AppRegistrationForm (
    ApplicationId VARCHAR(50) PRIMARY KEY, ProvidedValidForm BOOLEAN, RegulatoryAuthorityName VARCHAR(300),
    RegulatoryAuthorityCountry VARCHAR(100), RegulatoryAuthorityWebsite VARCHAR(300), RegulatoryAuthorityRegNumber VARCHAR(100),
    RegulatoryAuthorityCategory VARCHAR(200), DdpRegistrationNumber VARCHAR(100), CustodianRegistrationNumber VARCHAR(100),
    DpRegistrationNumber VARCHAR(100), SelectedCity VARCHAR(100), HasOtherEntity BOOLEAN, OtherEntityDetails VARCHAR(500)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppCustodianInfo (
    ApplicationId VARCHAR(50) PRIMARY KEY, Name VARCHAR(300), Value VARCHAR(100), RegistrationNumber VARCHAR(100)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppDdpInfo (
    ApplicationId VARCHAR(50) PRIMARY KEY, Name VARCHAR(300), Value VARCHAR(100), RegistrationNumber VARCHAR(100), DdpId INT
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppDpInfo (
    ApplicationId VARCHAR(50) PRIMARY KEY, Name VARCHAR(300), Value VARCHAR(100), RegistrationNumber VARCHAR(100), DdpId INT
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppDesignatedBank (
    ApplicationId VARCHAR(50) PRIMARY KEY, DesignatedBankAddress VARCHAR(500)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppDesignatedBankName (
    ApplicationId VARCHAR(50) PRIMARY KEY, Name VARCHAR(300), Value VARCHAR(100), Address VARCHAR(500)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppDisciplinaryHistory (
    ApplicationId VARCHAR(50) PRIMARY KEY, DisciplinaryHistoryRadio BOOLEAN, DisciplinaryHistoryText VARCHAR(2000)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppHasPan (
    ApplicationId VARCHAR(50) PRIMARY KEY, HasPanRadio BOOLEAN, HasPanNumber VARCHAR(20)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppPriorAssociation (
    ApplicationId VARCHAR(50) PRIMARY KEY, PriorAssociationRadio BOOLEAN
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppPriorAssociationRow (
    Id INT AUTO_INCREMENT PRIMARY KEY, ApplicationId VARCHAR(50) NOT NULL, SebiRegNumber VARCHAR(100), EntityName VARCHAR(300),
    RegistrationType VARCHAR(100), FromDate VARCHAR(50), ToDate VARCHAR(50)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppThroughGlobalCustodian (
    ApplicationId VARCHAR(50) PRIMARY KEY, ThroughGlobalCustodianRadio BOOLEAN, ThroughGlobalCustodianName VARCHAR(300),
    ThroughGlobalCustodianAddress VARCHAR(500), ThroughGlobalCustodianRegistration VARCHAR(100), ThroughGlobalCustodianCountry VARCHAR(10)
) DEFAULT CHARSET=utf8mb4;

-- Declaration and undertaking.
CREATE TABLE dbo.AppDeclarationAndUndertaking (
    ApplicationId VARCHAR(50) PRIMARY KEY, Name VARCHAR(300), Capacity VARCHAR(200), Place VARCHAR(200), "Date" DATETIME,
    NameOfSignatory VARCHAR(300), DesignationOfSignatory VARCHAR(200), DateOfSignature DATETIME, Signature TEXT
) DEFAULT CHARSET=utf8mb4;

-- Annexure.
CREATE TABLE dbo.AppAnextureForm (
    ApplicationId VARCHAR(50) PRIMARY KEY, IntermediateMaterial BOOLEAN, EntityHolding VARCHAR(50), NoEntityHolding BOOLEAN, BeneficialOwnership BOOLEAN
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppSegregatedPortfolio (
    ApplicationId VARCHAR(50) PRIMARY KEY, SeggregatedPortfolioRadio BOOLEAN, SeggregatedPortfolioText VARCHAR(2000)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppBankDeclaration (
    ApplicationId VARCHAR(50) PRIMARY KEY, BankDeclarationRadio VARCHAR(50), BankDeclarationText VARCHAR(2000)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppConsentIntermediary (
    ApplicationId VARCHAR(50) PRIMARY KEY, ConsentIntermediaryRadio BOOLEAN, ConsentIntermediaryName VARCHAR(300),
    ConsentIntermediaryEmail1 VARCHAR(200), ConsentIntermediaryEmail2 VARCHAR(200), ConsentIntermediaryEmail3 VARCHAR(200),
    ConsentIntermediaryMobile VARCHAR(50)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppInformationOfSaSmFvciApplicant (
    Id INT AUTO_INCREMENT PRIMARY KEY, ApplicationId VARCHAR(50) NOT NULL, Name VARCHAR(300), RelationWithApplicant VARCHAR(200),
    Pan VARCHAR(20), Nationatlity VARCHAR(10), DateOfBirth DATETIME, ResidentialAddress VARCHAR(500), IdentityDocNumber VARCHAR(100)
) DEFAULT CHARSET=utf8mb4;
-- Details: the signatory's detail entries joined with commas.
CREATE TABLE dbo.AppSignatory (
    SignatoryId INT AUTO_INCREMENT PRIMARY KEY, ApplicationId VARCHAR(50) NOT NULL, Details VARCHAR(2000),
    UpdatedAt DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppOwnerDetails (
    Id INT AUTO_INCREMENT PRIMARY KEY, SignatoryId INT NOT NULL, NameAddressOfBo VARCHAR(500), DateOfBirthOfBo DATETIME,
    TaxResidencyJuridiction VARCHAR(10), Nationality VARCHAR(10), ActingAloneOrMoreNaturalPerson VARCHAR(500),
    BoGroupPercentageShareHolding VARCHAR(50), IdentityDocument VARCHAR(100)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppMaterialShareholder (
    Id INT AUTO_INCREMENT PRIMARY KEY, ApplicationId VARCHAR(50) NOT NULL, NameOfBeneficialOwner VARCHAR(300),
    DirectIndirectStake VARCHAR(50), NameOfEntities VARCHAR(500), CountryOfIncorporationOrNationality VARCHAR(10),
    PercentageStakeHeld DECIMAL(9,4), IndividualOrNonIndividual VARCHAR(50)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppBeneficialOwner (
    Id INT AUTO_INCREMENT PRIMARY KEY, ApplicationId VARCHAR(50) NOT NULL, NameOfBeneficialOwner VARCHAR(300),
    MethodOfControl VARCHAR(1000), CountryOfIncorporation VARCHAR(10), PercentageStakeHeld DECIMAL(9,4), IndividualOrNonIndividual VARCHAR(50)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE dbo.AppManager (
    Id INT AUTO_INCREMENT PRIMARY KEY, ApplicationId VARCHAR(50) NOT NULL, NameOfEntity VARCHAR(300), TypeOfEntity VARCHAR(100),
    Country VARCHAR(10), TelephoneNumber VARCHAR(50), FaxNumber VARCHAR(50), EmailId VARCHAR(200)
) DEFAULT CHARSET=utf8mb4;

-- FVCI draft workflow: the draft and its sections, the submitted (temporary) application, approvals,
-- KYC documents, the ATS signers a DDP picks and the certificate recorded for an application.

-- A draft; its application_id is the application id every FVCI call uses.
CREATE TABLE selvotec.draft_fvci_applications (
    application_id           INT AUTO_INCREMENT PRIMARY KEY,
    user_id                  INT NOT NULL,
    fvci_registration_number VARCHAR(50),
    status                   INT NOT NULL DEFAULT 1,
    created_at               DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    updated_at               DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    KEY ix_draft_fvci_applications_user (user_id)
);

-- A submitted application (sp_InsertFromDraft): stage 1 is the applicant, 2 the DDP's review.
CREATE TABLE selvotec.temp_fvci_application (
    application_id           INT PRIMARY KEY,
    user_id                  INT NOT NULL,
    fvci_registration_number VARCHAR(50),
    current_stage_id         INT NOT NULL,
    current_status           INT NOT NULL,
    submitted_at             DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    updated_at               DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Each approval or rejection (sp_insertapproval)
CREATE TABLE dbo.fvci_application_approval (
    approval_id    INT AUTO_INCREMENT PRIMARY KEY,
    application_id INT NOT NULL,
    user_id        INT NOT NULL,
    status         VARCHAR(20) NOT NULL,
    remarks        VARCHAR(2000),
    stage_id       INT,
    created_at     DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    KEY ix_fvci_application_approval_app (application_id)
);

-- Uploaded KYC documents (UpsertFvciKycDocuments); status 1 active, 0 deleted.
CREATE TABLE dbo.fvci_kyc_documents (
    id                  INT AUTO_INCREMENT PRIMARY KEY,
    fvci_application_id VARCHAR(50) NOT NULL,
    document_type       VARCHAR(20),
    document_identifier VARCHAR(200),
    document_path       VARCHAR(500) NOT NULL,
    status              INT NOT NULL DEFAULT 1,
    created_at          DATETIME,
    updated_at          DATETIME,
    UNIQUE KEY ux_fvci_kyc_documents_path (fvci_application_id, document_path)
);

-- The ATS signers a DDP picked for an application (sp_InsertSelectedAtsByDdp)
CREATE TABLE dbo.fvci_selected_ats (
    id             INT AUTO_INCREMENT PRIMARY KEY,
    application_id INT NOT NULL,
    asm_id         INT NOT NULL,
    sign_required  INT NOT NULL,
    created_at     DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    KEY ix_fvci_selected_ats_app (application_id)
);

-- The signing certificate recorded for an application (sp_UpdateCertificateDetails)
CREATE TABLE dbo.fvci_certificate_details (
    application_id  INT PRIMARY KEY,
    cert_serial_no  VARCHAR(200),
    cert_thumbprint VARCHAR(200),
    cert_validdate  VARCHAR(50),
    cert_subname    VARCHAR(500),
    updated_by      VARCHAR(50),
    updated_at      DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Sub classes and their beneficial owners (read directly by FvciApplicationRepository)
CREATE TABLE dbo.draft_fvci_sub_class_details (
    id                  INT AUTO_INCREMENT PRIMARY KEY,
    fvci_application_id VARCHAR(50) NOT NULL,
    name                VARCHAR(200),
    created_at          DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    updated_at          DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    KEY ix_draft_fvci_sub_class_details_app (fvci_application_id)
);
CREATE TABLE dbo.draft_fvci_sub_class_benificial_owner_details (
    id                             INT AUTO_INCREMENT PRIMARY KEY,
    fvci_sub_class_details_id      INT NOT NULL,
    name                           VARCHAR(200),
    relationship_with_applicant    VARCHAR(200),
    pan                            VARCHAR(20),
    nationality                    VARCHAR(100),
    date_of_birth                  DATETIME,
    residential_address            TEXT,
    government_doc_identity_number VARCHAR(100),
    status                         INT,
    created_at                     DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    updated_at                     DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    KEY ix_draft_fvci_sub_class_bo_sub (fvci_sub_class_details_id)
);

-- Draft sections, one table each; a one-row section is keyed by application_id alone, a list
-- section keeps its items in order (seq).
-- KycDetails
CREATE TABLE dbo.draft_fvci_kyc_details (
    application_id INT PRIMARY KEY,
    name VARCHAR(200),
    has_other_name BOOLEAN,
    other_name VARCHAR(200),
    date_of_incorporation DATETIME
);
-- KycLeiDetails
CREATE TABLE dbo.draft_fvci_kyc_lei_details (
    id INT AUTO_INCREMENT PRIMARY KEY,
    application_id INT NOT NULL,
    seq INT NOT NULL,
    trc_number VARCHAR(200),
    country_of_tax_residence VARCHAR(200),
    KEY ix_draft_fvci_kyc_lei_details_app (application_id)
);
-- AddressDetails
CREATE TABLE dbo.draft_fvci_address_details (
    id INT AUTO_INCREMENT PRIMARY KEY,
    application_id INT NOT NULL,
    seq INT NOT NULL,
    flat_block_no VARCHAR(200),
    building_premises_village_name VARCHAR(200),
    road_street_lane_name VARCHAR(200),
    town_city_district VARCHAR(200),
    zip_code VARCHAR(200),
    country VARCHAR(200),
    perm_addr_country VARCHAR(200),
    nationality VARCHAR(200),
    KEY ix_draft_fvci_address_details_app (application_id)
);
-- TelephoneNumberDetails
CREATE TABLE dbo.draft_fvci_telephone_number_details (
    id INT AUTO_INCREMENT PRIMARY KEY,
    application_id INT NOT NULL,
    seq INT NOT NULL,
    country_code VARCHAR(200),
    std_code VARCHAR(200),
    phone_number VARCHAR(200),
    KEY ix_draft_fvci_telephone_number_details_app (application_id)
);
-- FaxNumberDetails
CREATE TABLE dbo.draft_fvci_fax_number_details (
    id INT AUTO_INCREMENT PRIMARY KEY,
    application_id INT NOT NULL,
    seq INT NOT NULL,
    KEY ix_draft_fvci_fax_number_details_app (application_id)
);
-- ContactDetails
CREATE TABLE dbo.draft_fvci_contact_details (
    application_id INT PRIMARY KEY,
    fax_number VARCHAR(200),
    website VARCHAR(200),
    mobile_number VARCHAR(200),
    email_id VARCHAR(200)
);
-- EkycBenificialOwnerDetails
CREATE TABLE dbo.draft_fvci_ekyc_beneficial_owner_details (
    id INT AUTO_INCREMENT PRIMARY KEY,
    application_id INT NOT NULL,
    seq INT NOT NULL,
    KEY ix_draft_fvci_ekyc_beneficial_owner_details_app (application_id)
);
-- OwnershipDetails
CREATE TABLE dbo.draft_fvci_ownership_details (
    application_id INT PRIMARY KEY,
    is_no_entity_holding_gt BOOLEAN,
    entity_holding INT
);
-- IncomeDetails
CREATE TABLE dbo.draft_fvci_income_details (
    application_id INT PRIMARY KEY,
    source_of_income LONGTEXT,
    code_of_business VARCHAR(200),
    gross_annual_income DECIMAL(20,4),
    net_worth DECIMAL(20,4),
    as_on_date DATETIME
);
-- RegistrationDetails
CREATE TABLE dbo.draft_fvci_registration_details (
    application_id INT PRIMARY KEY,
    type_of_applicant INT,
    other_type_of_applicant VARCHAR(200),
    type_of_entity INT,
    is_provided_facta_crs_provided BOOLEAN,
    is_coming_from_global_custodian BOOLEAN,
    ddp_name VARCHAR(200),
    ddp_registration_number VARCHAR(200),
    custodian_name VARCHAR(200),
    custodian_registration_number VARCHAR(200),
    dp_name VARCHAR(200),
    dp_registration_number VARCHAR(200),
    bank_name VARCHAR(200),
    bank_address VARCHAR(200),
    is_associated_with_securities_market BOOLEAN,
    does_hold_pan BOOLEAN,
    pan_number VARCHAR(200),
    is_violated_law BOOLEAN
);
-- BenificialOwnershipByControl
CREATE TABLE dbo.draft_fvci_beneficial_ownership_by_control (
    application_id INT PRIMARY KEY
);
-- BenificialOwnershipByControlBoDetails
CREATE TABLE dbo.draft_fvci_beneficial_ownership_by_control_bo (
    id INT AUTO_INCREMENT PRIMARY KEY,
    application_id INT NOT NULL,
    seq INT NOT NULL,
    name_of_bo VARCHAR(200),
    method_of_control VARCHAR(200),
    country VARCHAR(200),
    control_percentage DECIMAL(20,4),
    is_individual BOOLEAN,
    KEY ix_draft_fvci_beneficial_ownership_by_control_bo_app (application_id)
);
-- InvestmentManagerDetails
CREATE TABLE dbo.draft_fvci_investment_manager_details (
    application_id INT PRIMARY KEY
);
-- ComplianceOfficerDetails
CREATE TABLE dbo.draft_fvci_compliance_officer_details (
    application_id INT PRIMARY KEY,
    name VARCHAR(200),
    job_title VARCHAR(200),
    phone_number VARCHAR(200),
    status INT
);
-- ComplianceOfficerEmail
CREATE TABLE dbo.draft_fvci_compliance_officer_email (
    application_id INT PRIMARY KEY,
    email VARCHAR(200),
    status INT
);
-- RegulatoryAuthorityDetails
CREATE TABLE dbo.draft_fvci_regulatory_authority_details (
    application_id INT PRIMARY KEY,
    regulatory_authority_name VARCHAR(200),
    regulatory_authority_country VARCHAR(200),
    regulatory_authority_website VARCHAR(200),
    regulatory_authority_reg_number VARCHAR(200),
    regulatory_authority_category VARCHAR(200)
);
-- GlobalCustodianDetails
CREATE TABLE dbo.draft_fvci_global_custodian_details (
    application_id INT PRIMARY KEY,
    name VARCHAR(200),
    country VARCHAR(200),
    registration_number VARCHAR(200),
    address TEXT
);
-- IncidentsOfLawViolation
CREATE TABLE dbo.draft_fvci_incidents_of_law_violation (
    application_id INT PRIMARY KEY,
    description TEXT
);
-- IsBank
CREATE TABLE dbo.draft_fvci_is_bank (
    application_id INT PRIMARY KEY,
    is_bank BOOLEAN,
    name_of_bank VARCHAR(200),
    have_office_in_india BOOLEAN
);
-- kraPermission
CREATE TABLE dbo.draft_fvci_kra_permission (
    application_id INT PRIMARY KEY,
    is_kra_required BOOLEAN,
    name_of_fvci_representative VARCHAR(200),
    email1 VARCHAR(200),
    email2 VARCHAR(200),
    email3 VARCHAR(200),
    phone_number VARCHAR(200)
);
-- InformationOfSaSmFvciApplicant
CREATE TABLE dbo.draft_fvci_sasm_details (
    id INT AUTO_INCREMENT PRIMARY KEY,
    application_id INT NOT NULL,
    seq INT NOT NULL,
    KEY ix_draft_fvci_sasm_details_app (application_id)
);
-- InfoBasicOfOwnershipBoDetails
CREATE TABLE dbo.draft_fvci_basis_of_ownership_bo (
    id INT AUTO_INCREMENT PRIMARY KEY,
    application_id INT NOT NULL,
    seq INT NOT NULL,
    name_of_bo VARCHAR(200),
    stake VARCHAR(200),
    name_of_entity VARCHAR(200),
    country VARCHAR(200),
    stake_percentage DECIMAL(20,4),
    is_individual BOOLEAN,
    KEY ix_draft_fvci_basis_of_ownership_bo_app (application_id)
);
-- IndianMarketAssocians
CREATE TABLE dbo.draft_fvci_indian_market_associans (
    id INT AUTO_INCREMENT PRIMARY KEY,
    application_id INT NOT NULL,
    seq INT NOT NULL,
    name VARCHAR(200),
    associated_as VARCHAR(200),
    registration_number VARCHAR(200),
    period_of_registration VARCHAR(200),
    KEY ix_draft_fvci_indian_market_associans_app (application_id)
);
-- DeclarationUndertakingDetails
CREATE TABLE dbo.draft_fvci_declaration_undertaking (
    application_id INT PRIMARY KEY,
    name VARCHAR(200),
    capacity VARCHAR(200),
    date DATETIME,
    place VARCHAR(200),
    name_of_signatory VARCHAR(200),
    designation_of_signatory VARCHAR(200),
    date_of_signature DATETIME,
    signature TEXT
);
