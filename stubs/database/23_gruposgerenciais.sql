-- The Principal module's details of a management group that the financial data list of the groups shows.

ALTER TABLE Principal_GruposGerenciais ADD COLUMN NomeIdentificacaoRapida VARCHAR(50) NOT NULL DEFAULT '',
    ADD COLUMN Observacao VARCHAR(255) NOT NULL DEFAULT '', ADD COLUMN ResponsavelNome VARCHAR(255) NOT NULL DEFAULT '',
    ADD COLUMN ResponsavelTelefoneDDD VARCHAR(4) NOT NULL DEFAULT '', ADD COLUMN ResponsavelTelefone VARCHAR(20) NOT NULL DEFAULT '';
