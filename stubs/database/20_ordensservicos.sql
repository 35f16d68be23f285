-- Stand-in table of the maker's Principal module: the service orders, with the view that OrdemServicoViewListInfo
-- reads.

CREATE TABLE Principal_OrdensServicos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Principal_UnidadeOrganizacionalId CHAR(36) NOT NULL,
    NumeroServico INT NOT NULL,
    ModuloOrigem VARCHAR(50) NOT NULL DEFAULT '',
    DataCriacao DATETIME NOT NULL,
    SequenciaUnificada TINYINT(1) NOT NULL DEFAULT 0,
    CONSTRAINT FK_Principal_OrdensServicos_Principal_UnidadesOrganizacionais FOREIGN KEY (Principal_UnidadeOrganizacionalId) REFERENCES Principal_UnidadesOrganizacionais (Id)
);

CREATE VIEW Principal_OrdensServicos_View AS
SELECT o.Id, o.Principal_UnidadeOrganizacionalId, o.NumeroServico, o.ModuloOrigem, o.DataCriacao, o.SequenciaUnificada
FROM Principal_OrdensServicos o;
