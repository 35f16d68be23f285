-- Stand-in tables of the maker's Fiscal and company modules (not part of this library): the CNAEs that a contract's
-- fiscal data names, and each organisational unit's fiscal data, whose CNAEs and main nature of operation a contract's
-- new fiscal data takes (FiscalLibrary stand-in in stubs/Fiscal/).

CREATE TABLE Empresas_EmpresasCnaes (
    Id CHAR(36) NOT NULL PRIMARY KEY
);

CREATE TABLE Fiscal_UnidadesOrganizacionaisDadosFiscais (
    UnidadeOrganizacionalId CHAR(36) NOT NULL PRIMARY KEY,
    CnaeId CHAR(36) NULL,
    CnaeServicoId CHAR(36) NULL,
    CodigoNaturezaOperacaoPrincipal INT NOT NULL DEFAULT 0
);
