// Part of the stand-in for the Unity engine: 4x4 matrix arithmetic (row-major double[4,4]) for Camera.
using System;

namespace UnityEngine {
	internal static class CameraMath {
		internal static double[,] Perspective(float fov, float aspect, float near, float far) {
			double f = 1.0 / Math.Tan(fov * Math.PI / 360.0);
			double[,] m = new double[4, 4];
			m[0, 0] = f / aspect;
			m[1, 1] = f;
			m[2, 2] = (far + near) / (double)(near - far);
			m[2, 3] = 2.0 * far * near / (near - far);
			m[3, 2] = -1.0;
			return m;
		}

		internal static double[,] Ortho(float size, float aspect, float near, float far) {
			double[,] m = new double[4, 4];
			m[0, 0] = 1.0 / (size * aspect);
			m[1, 1] = 1.0 / size;
			m[2, 2] = -2.0 / (far - near);
			m[2, 3] = -(far + near) / (double)(far - near);
			m[3, 3] = 1.0;
			return m;
		}

		// The matrix whose columns are the three axes and the origin.
		internal static double[,] Frame(Vector3 x, Vector3 y, Vector3 z, Vector3 origin) {
			return new double[,] {
				{ x.x, y.x, z.x, origin.x },
				{ x.y, y.y, z.y, origin.y },
				{ x.z, y.z, z.z, origin.z },
				{ 0, 0, 0, 1 }
			};
		}

		internal static double[] Apply(double[,] m, double x, double y, double z, double w) {
			double[] r = new double[4];
			for (int i = 0; i < 4; i++) r[i] = m[i, 0] * x + m[i, 1] * y + m[i, 2] * z + m[i, 3] * w;
			return r;
		}

		// Applies the matrix to the point (x,y,z,1) and divides by w.
		internal static double[] ApplyProjective(double[,] m, double x, double y, double z) {
			double[] r = Apply(m, x, y, z, 1.0);
			double w = r[3] != 0.0 ? r[3] : 1e-20;
			return new double[] { r[0] / w, r[1] / w, r[2] / w };
		}

		// Gauss-Jordan with partial pivoting; a singular matrix gives the identity.
		internal static double[,] Inverse(double[,] m) {
			double[,] a = (double[,])m.Clone();
			double[,] inv = new double[4, 4];
			for (int i = 0; i < 4; i++) inv[i, i] = 1.0;
			for (int col = 0; col < 4; col++) {
				int pivot = col;
				for (int r = col + 1; r < 4; r++) if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
				if (Math.Abs(a[pivot, col]) < 1e-30) {
					double[,] id = new double[4, 4];
					for (int i = 0; i < 4; i++) id[i, i] = 1.0;
					return id;
				}
				for (int c = 0; c < 4; c++) {
					double t = a[col, c]; a[col, c] = a[pivot, c]; a[pivot, c] = t;
					t = inv[col, c]; inv[col, c] = inv[pivot, c]; inv[pivot, c] = t;
				}
				double d = a[col, col];
				for (int c = 0; c < 4; c++) { a[col, c] /= d; inv[col, c] /= d; }
				for (int r = 0; r < 4; r++) {
					if (r == col) continue;
					double f = a[r, col];
					if (f == 0.0) continue;
					for (int c = 0; c < 4; c++) { a[r, c] -= f * a[col, c]; inv[r, c] -= f * inv[col, c]; }
				}
			}
			return inv;
		}

		internal static Matrix4x4 ToMatrix(double[,] m) {
			Matrix4x4 r = new Matrix4x4();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++) r[i, j] = (float)m[i, j];
			return r;
		}

		internal static double[,] FromMatrix(Matrix4x4 m) {
			double[,] r = new double[4, 4];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++) r[i, j] = m[i, j];
			return r;
		}
	}
}
