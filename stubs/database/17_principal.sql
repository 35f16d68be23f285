-- The addresses of the Principal module's contacts and organisational units, and the contacts' other data, that a
-- boleto prints for its drawee and drawer (PrincipalLibrary stand-ins Contato and UnidadeOrganizacional).

ALTER TABLE Principal_Contatos
    ADD COLUMN IF NOT EXISTS Ativo TINYINT(1) NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NomeReferencia VARCHAR(255) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS DocumentoNumero VARCHAR(50) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS Logradouro VARCHAR(255) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS Numero VARCHAR(20) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS Complemento VARCHAR(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS Bairro VARCHAR(72) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS Cep VARCHAR(9) NOT NULL DEFAULT '';

ALTER TABLE Principal_UnidadesOrganizacionais
    ADD COLUMN IF NOT EXISTS CpfCnpj VARCHAR(20) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS Logomarca LONGBLOB NULL,
    ADD COLUMN IF NOT EXISTS Logradouro VARCHAR(255) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS Numero VARCHAR(20) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS Complemento VARCHAR(100) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS Bairro VARCHAR(72) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS Municipio VARCHAR(72) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS Uf VARCHAR(2) NOT NULL DEFAULT '',
    ADD COLUMN IF NOT EXISTS Cep VARCHAR(9) NOT NULL DEFAULT '';

-- The addresses of the example unit and contact.
UPDATE Principal_UnidadesOrganizacionais u
SET u.CpfCnpj = '11.444.777/0001-61', u.Logradouro = 'Rua das Flores', u.Numero = '100', u.Complemento = 'Sala 2',
    u.Bairro = 'Centro', u.Municipio = 'Curitiba', u.Uf = 'PR', u.Cep = '80010-000'
WHERE u.Id = '6f1c1a3e-0d55-4c6e-9a51-3f1f0d0a0002';

UPDATE Principal_Contatos c
SET c.Logradouro = 'Avenida Brasil', c.Numero = '500', c.Bairro = 'Batel', c.Cep = '80420-000'
WHERE c.Id = '6f1c1a3e-0d55-4c6e-9a51-3f1f0d0a0003';
