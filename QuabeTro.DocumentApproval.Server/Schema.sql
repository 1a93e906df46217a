-- The document database of the Document Approval sample; run when the server opens it.
CREATE TABLE IF NOT EXISTS documents (
	id INTEGER PRIMARY KEY AUTOINCREMENT,
	title TEXT,
	content TEXT,
	state_id TEXT NOT NULL,
	author_user_id TEXT,
	reviewer_user_id TEXT,
	created TEXT,
	modified TEXT
);
