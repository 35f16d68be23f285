-- Stand-in tables of the maker's Principal module for the inspection staff (ResponsavelInspecao), their functions
-- (Funcao) and the contact types (ContatoTipo), with the columns and constraint names that the library reads.
-- The company (Principal_EmpresasId, a unit of Principal_UnidadesOrganizacionais) is checked by the procedures
-- (database/21_responsaveisinspecao.sql): the name of its foreign key is longer than MariaDB allows.

CREATE TABLE Principal_ContatosTipos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Codigo VARCHAR(2) NOT NULL,
    Descricao VARCHAR(50) NOT NULL
);

CREATE TABLE Principal_Funcoes (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Nome VARCHAR(72) NOT NULL,
    Inspetor TINYINT(1) NOT NULL DEFAULT 0,
    ResponsavelTecnico TINYINT(1) NOT NULL DEFAULT 0,
    Ativo TINYINT(1) NOT NULL DEFAULT 1,
    Principal_UnidadeOrganizacionalId CHAR(36) NULL,
    CONSTRAINT IX_Principal_Funcoes_Nome UNIQUE (Nome)
);

CREATE TABLE Principal_ResponsaveisInspecao (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Principal_EmpresasId CHAR(36) NOT NULL,
    Principal_FuncaoId CHAR(36) NOT NULL,
    Nome VARCHAR(50) NOT NULL,
    CPF VARCHAR(14) NOT NULL,
    RG VARCHAR(20) NOT NULL DEFAULT '',
    Crea VARCHAR(20) NOT NULL,
    DataExpedicaoCrea DATETIME NULL,
    CEP VARCHAR(8) NOT NULL DEFAULT '',
    Logradouro VARCHAR(100) NOT NULL DEFAULT '',
    Numero VARCHAR(10) NOT NULL DEFAULT '',
    Complemento VARCHAR(50) NOT NULL DEFAULT '',
    Bairro VARCHAR(72) NOT NULL DEFAULT '',
    Municipio VARCHAR(72) NOT NULL DEFAULT '',
    UF VARCHAR(2) NOT NULL DEFAULT '',
    TelefoneTipo1 CHAR(36) NULL,
    Telefone1DDD VARCHAR(2) NOT NULL DEFAULT '',
    Telefone1 VARCHAR(10) NOT NULL DEFAULT '',
    TelefoneTipo2 CHAR(36) NULL,
    Telefone2DDD VARCHAR(2) NOT NULL DEFAULT '',
    Telefone2 VARCHAR(10) NOT NULL DEFAULT '',
    Email VARCHAR(255) NOT NULL DEFAULT '',
    Carimbo VARCHAR(255) NOT NULL DEFAULT '',
    Sexo VARCHAR(1) NOT NULL DEFAULT '',
    Situacao TINYINT(1) NOT NULL DEFAULT 1,
    InspetorCipp TINYINT(1) NOT NULL DEFAULT 0,
    InspetorCiv TINYINT(1) NOT NULL DEFAULT 0,
    InspetorSegurancaVeicular TINYINT(1) NOT NULL DEFAULT 0,
    CONSTRAINT IX_Principal_ResponsaveisInspecao_Cpf UNIQUE (CPF),
    CONSTRAINT IX_Principal_ResponsaveisInspecao_Crea UNIQUE (Crea),
    CONSTRAINT FK_Principal_ResponsaveisInspecao_Principal_Funcoes FOREIGN KEY (Principal_FuncaoId) REFERENCES Principal_Funcoes (Id)
);
