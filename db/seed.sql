-- Seed data: master lists, roles, permissions, ATS signatories and the first admin user.

INSERT INTO dbo.country_master (short_code, country_code, country_name) VALUES
    ('IN', 'IND', 'India'), ('US', 'USA', 'United States'), ('GB', 'GBR', 'United Kingdom'),
    ('SG', 'SGP', 'Singapore'), ('MU', 'MUS', 'Mauritius');
INSERT INTO dbo.country_pan_master (short_code, country_code, country_name) VALUES
    ('IN', 'IND', 'Indian'), ('US', 'USA', 'American'), ('GB', 'GBR', 'British'), ('SG', 'SGP', 'Singaporean');
INSERT INTO dbo.bank_master (bank_id, bank_name) VALUES
    (1, 'State Bank of India'), (2, 'HDFC Bank'), (3, 'Citibank N.A.');
INSERT INTO dbo.custodian_master (custodian_id, custodian_name, sebi_reg_no) VALUES
    (1, 'Deutsche Bank AG', 'IN/CUS/001'), (2, 'HSBC Ltd', 'IN/CUS/002'), (3, 'Standard Chartered Bank', 'IN/CUS/003');
INSERT INTO dbo.ddp_master (ddp_id, ddp_name, ddp_code) VALUES
    (1, 'Deutsche Bank AG - DDP', 'DDP001'), (2, 'HSBC Ltd - DDP', 'DDP002'), (3, 'Standard Chartered Bank - DDP', 'DDP003');
INSERT INTO selvotec."ATS_MSTR_TBL" ("AMT_DDP_CODE", "AMT_NAME", "AMT_DESIGNATION", "AMT_EMAIL") VALUES
    (1, 'Ravi Kumar', 'Vice President', 'ravi.kumar@ddp1.example'),
    (1, 'Meera Shah', 'Director', 'meera.shah@ddp1.example'),
    (2, 'John Mathew', 'Senior Manager', 'john.mathew@ddp2.example');
INSERT INTO dbo.master_list (list_type, code, name) VALUES
    ('CAFApplicantStatus', '01', 'Individual'), ('CAFApplicantStatus', '02', 'Non-Individual'),
    ('CAFMasterApplicantStatus', '01', 'Corporate Body'), ('CAFMasterApplicantStatus', '02', 'Trust'),
    ('CAFMasterBusProf', '01', 'Asset Management'), ('CAFMasterBusProf', '02', 'Banking'),
    ('proof_of_address', '01', 'Passport'), ('proof_of_address', '02', 'Utility Bill'), ('proof_of_address', '03', 'Bank Statement'),
    ('proof_of_identity', '01', 'Passport'), ('proof_of_identity', '02', 'Certificate of Incorporation'),
    ('source_of_income', '01', 'Business Income'), ('source_of_income', '02', 'Investment Income'),
    ('FormAStatus', '01', 'Draft'), ('FormAStatus', '02', 'Submitted'), ('FormAStatus', '03', 'Approved'),
    ('prior_association', '01', 'FPI'), ('prior_association', '02', 'FVCI'), ('prior_association', '03', 'NRI'),
    ('type_of_entity', '01', 'Company'), ('type_of_entity', '02', 'Trust'), ('type_of_entity', '03', 'Limited Liability Partnership'),
    ('code_of_business', '01', 'Venture Capital'), ('code_of_business', '02', 'Private Equity'),
    ('type_of_applicant', '01', 'Pension Fund'), ('type_of_applicant', '02', 'Endowment'), ('type_of_applicant', '03', 'Venture Fund'),
    ('regulatory_authority', '01', 'SEC'), ('regulatory_authority', '02', 'FCA'), ('regulatory_authority', '03', 'MAS');

-- Roles: ADMIN (role_id 1) runs the portal, DDP users review their DDP's registrations and applications,
-- FVCI users are approved applicants.
INSERT INTO dbo.roles (role_id, role_code, role_name) VALUES
    (1, 'ADMIN', 'Administrator'), (2, 'DDP', 'Designated Depository Participant'), (3, 'FVCI', 'FVCI Applicant');
INSERT INTO dbo.permissions (permission_id, permission_code) VALUES
    (1, 'view_users'), (2, 'approve_users'), (3, 'create_fvci_application'), (4, 'create_one_fvci_application'),
    (5, 'view_applications'), (6, 'edit_application_form'), (7, 'submit_application_form'),
    (8, 'approve_applications_maker'), (9, 'reject_applications_maker'),
    (10, 'approve_applications_checker'), (11, 'reject_applications_checker');
INSERT INTO dbo.role_permissions (role_id, permission_id) VALUES
    (1, 1), (1, 2), (1, 3), (1, 5), (1, 6), (1, 7), (1, 8), (1, 9), (1, 10), (1, 11),
    (2, 1), (2, 2), (2, 5), (2, 8), (2, 9), (2, 10), (2, 11),
    (3, 4), (3, 5), (3, 6), (3, 7);

-- First admin; its password is Admin@123 (PBKDF2-SHA256, 100000 iterations, as PasswordHasher makes it).
INSERT INTO dbo.users (email_id, user_nm, entity_nm, new_password, role_id, dp_id) VALUES
    ('admin@portal.example', 'Portal Admin', 'Selvotec', 'AQIDBAUGBwgJCgsMDQ4PEA==:7gQDaNbD2TJ9Tv/U3z+oOOw+byXCRpvOoV5EbjMrc1w=', 1, NULL);

-- A DDP user of DDP 1 for the FVCI workflow; its password is Ddp@1234 (PBKDF2-SHA256, 100000 iterations).
INSERT INTO dbo.users (email_id, user_nm, entity_nm, new_password, role_id, dp_id) VALUES
    ('ddp1@portal.example', 'DDP One Reviewer', 'Deutsche Bank AG - DDP', 'ERITFBUWFxgZGhscHR4fIA==:m/e56O/ZjhRbMpRdsrx+Whxyc1oopN481EamDIyU230=', 2, 1);
